/*
 * A disposable registration entry that hands out its service as whatever class type is requested.
 */
namespace Pelsara.Framework.Core.ServiceLocator
{
    using System;

    public interface IServiceRegistration : IDisposable
    {
        T GetInstance<T>() where T : class;
    }
}
