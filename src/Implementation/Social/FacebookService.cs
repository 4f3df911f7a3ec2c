namespace Pelsara.Implementation.Social
{
    using System.Collections.Generic;

    /// <summary>
    /// Delegate types of the Facebook service contract (IFacebookService); GalagaFacebookService
    /// is the service itself.
    /// </summary>
    public static class FacebookService
    {
        public delegate void VoidDelegate();

        /// <summary>
        /// Receives the SDK's error text, or a short reason when the call was not made.
        /// </summary>
        public delegate void ErrorDelegate(string error);

        public delegate void FacebookUserDelegate(FacebookUser user);

        public delegate void FacebookUsersDelegate(List<FacebookUser> users);
    }
}
