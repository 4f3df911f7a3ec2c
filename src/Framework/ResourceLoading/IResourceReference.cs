namespace Pelsara.Framework.ResourceLoading
{
    using UnityEngine;

    /// <summary>
    /// Each reference is keyed twice, by UnityGUID and by LoadID. These match the two
    /// IResourceLoader lookups, ReferenceByLoadId and ReferenceByGUID.
    /// </summary>
    public interface IResourceReference
    {
        /// <summary>
        /// Gets the Unity GUID
        /// </summary>
        /// <value>
        /// The Unity GUID.
        /// </value>
        string UnityGUID { get; }

        /// <summary>
        /// Gets the Load ID
        /// </summary>
        /// <value>
        /// The load ID.
        /// </value>
        string LoadID { get; }

        /// <summary>
        ///    Updates referency with the Objects.
        /// </summary>
        /// Target resource to update.
        /// <param name="target"> </param>
        void UpdateReference(Object target);

        /// <summary>
        ///    Creates a new instance of the target asset.
        /// </summary>
        /// <returns> The instance. </returns>
        Object CreateInstance();
    }
}
