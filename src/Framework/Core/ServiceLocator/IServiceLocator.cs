namespace Pelsara.Framework.Core.ServiceLocator
{
    using UnityEngine;

    /// <summary>
    ///   Service Locator pattern.
    /// 
    ///   Use this interface to communicate.
    ///   
    ///   You can also obtain your instance directly using the ServiceLocatorService.Instance
    /// </summary>
    public interface IServiceLocator
    {
        #region MAIN FUNCTIONS

        /// <summary>
        ///   Requests service/interface of type T. The service is created if needed.
        /// </summary>
        /// <typeparam name="T"> Type of service to be returned. The service instance of this type should be previously registered. </typeparam>
        /// <param name="allowNullService">
        ///   set this to false if it's not supposed to return service being nil.
        ///   if this fails, the system wont start
        /// </param>
        /// <returns> The service instance of type T </returns>
        T GetService<T>(bool allowNullService = true) where T : class;

        /// <summary>
        ///   Requests service/interface of type T and of certain ID.
        ///   Is important that the ID is static and known at compile time.
        /// </summary>
        /// <typeparam name="T"> Type of service to be returned. The service instance of this type should be previously registered with a corresponding ID. </typeparam>
        /// <param name="id"> ID of service to be returned. The service instance of this ID should be previously registered. </param>
        /// <param name="allowNullService">
        ///   set this to false if it's not supposed to return service being nil.
        ///   if this fails, the system wont start
        /// </param>
        /// <returns> The service instance of type T and with certain ID </returns>
        T GetService<T>(object id, bool allowNullService = true) where T : class;

        /// <summary>
        ///   Registers a Null Object for an interface that is not implemented yet.
        ///   This allows early protoyping, since no null checks are required.
        ///   Being able to start the game without having all services in place is a huge advantage and speeds iteration time significantly.
        /// </summary>
        /// <typeparam name="T"> The interface type that need a null service Ex. typeof(IAnalyticsService) </typeparam>
        /// <typeparam name="C"> The official null implementation of an interface Ex. typeof(NullAnalyticsService) </typeparam>
        void RegisterNullService<T, C>();

        /// <summary>
        ///   Register a service that is being used in the entire game.
        /// 
        ///   An Example: 
        ///   public enum PickupTypes { Coin, Bonus, Warp };
        ///   RegisterService< AudioService, PickupService >();
        /// </summary>
        /// <typeparam name="T"> The interface type Ex. typeof(IAudioService) </typeparam>
        /// <typeparam name="C"> The implementation type of a service Ex. typeof(AudioService) </typeparam>
        void Register<T, C>();

        /// <summary>
        ///   Register prefab. Instance will be initiated via Object.Instantiate() only when requested
        /// </summary>
        /// <typeparam name="T"> The type or interface of object </typeparam>
        void RegisterPrefab<T>(Object prefab) where T : class;

        /// <summary>
        ///   Register instance (or object) that should be returned on any request
        /// </summary>
        /// <typeparam name="T"> The type or interface of object </typeparam>
        /// <param name="instance"> The type instance bound to </param>
        void RegisterInstance<T>(T instance);

        /// <summary>
        ///   Register a service with a certain ID.
        /// 
        /// An Example: 
        /// RegisterService< PickupService, PickupService >( PickupTypes.Coin );
        /// RegisterService< PickupService, BonusPickupService >( PickupTypes.Bonus );
        /// RegisterService< PickupService, WarpPickupService >( PickupTypes.Warp );
        /// 
        /// Using | IServiceLocator.GetService< PickupService >( PickupTypes.Coin ) |
        /// return a prefab if the object was not registered yet, this is why allowNullService should be set to false to verify is you need to register the service
        /// </summary>
        /// <typeparam name="T"> The interface type Ex. typeof(PickupService) </typeparam>
        /// <typeparam name="C"> The implementation type of a service Ex. typeof(PickupService) or typeof(BonusPickupService) </typeparam>
        /// <param name="id"> ID of service. </param>
        void Register<T, C>(object id);

        /// <summary>
        ///   Register prefab. Instance will be initiated via Object.Instantiate() only when requested
        /// </summary>
        /// <typeparam name="T"> The type or interface of object </typeparam>
        /// <param name="id"> ID of object. </param>
        void RegisterPrefab<T>(Object prefab, object id) where T : class;

        /// <summary>
        ///   Register instance (or object) that should be returned on any request
        /// </summary>
        /// <typeparam name="T"> The type or interface of object </typeparam>
        /// <param name="instance"> The type instance bound to </param>
        /// <param name="id"> ID of object. </param>
        void RegisterInstance<T>(T instance, object id);

        /// <summary>
        ///   Removes registered service.
        /// </summary>
        /// <typeparam name="T"> The interface type Ex. typeof(IAudioService) </typeparam>
        /// <typeparam name="C"> The implementation type of a service Ex. typeof(AudioService) </typeparam>
        void Remove<T, C>();

        /// <summary>
        ///   Removes registered service.
        /// </summary>
        /// <typeparam name="T"> The interface type Ex. typeof(IAudioService) </typeparam>
        /// <typeparam name="C"> The implementation type of a service Ex. typeof(AudioService) </typeparam>
        /// <param name="id"> ID of object. </param>
        void Remove<T, C>(object id);

        /// <summary>
        ///   Removes all registered services. This will also remove all null services.
        /// </summary>
        void RemoveAll();

        #endregion
    }
}
