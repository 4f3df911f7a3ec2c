namespace Pelsara.Framework.ResourceLoading
{
    using UnityEngine;

    /// <summary>
    /// Loader for for both Assets bundles and Resources.
    /// </summary>
    public interface IResourceLoader
    {
        /// <summary>
        ///    Amount of resources/asset bundles that have been loaded
        /// </summary>
        /// <value> The count. </value>
        int Count { get; }

        /// <summary>
        ///    Returns if a resource/asset bundle is found with the given load ID.
        /// </summary>
        /// <param name="loadId"> </param>
        /// <returns> <c>true</c> if containts the specified loadId; otherwise, <c>false</c> . </returns>
        bool Contains(string loadId);

        /// <summary>
        ///    Creates a new instance of a resource/asset bundle with the given load ID.
        /// </summary>
        /// <param name="loadId"> </param>
        /// <returns> The instance. </returns>
        Object GetInstance(string loadId);

        /// <summary>
        ///    Creates a new instance of a resource/asset bundle with the given load ID. And returns as a template parameter.
        /// </summary>
        /// <typeparam name="T"> </typeparam>
        /// <param name="loadId"> </param>
        /// <returns> The instance. </returns>
        T GetInstance<T>(string loadId) where T : Object;

        /// <summary>
        ///    Adds work load using MonoBehavior Coroutines without throttling CPU.
        ///    Should only be used with resources that can be loaded all at once.
        /// </summary>
        /// <param name="reference"> </param>
        void AddReference(IResourceReference reference);


        /// <summary>
        ///    Removes a reference to a game resource.
        /// </summary>
        /// <param name="reference"> The target resource. </param>
        void RemoveReference(IResourceReference reference);

        /// <summary>
        ///    Returns a resource found on the given game resource load ID.
        /// </summary>
        /// <param name="loadId"> </param>
        /// <returns> The by load identifier. </returns>
        IResourceReference ReferenceByLoadId(string loadId);

        /// <summary>
        ///    Returns a resource found on the given game resource GUID.
        /// </summary>
        /// <param name="guid"> </param>
        /// <returns> The reference by GUID. </returns>
        IResourceReference ReferenceByGUID(string guid);
    }
}
