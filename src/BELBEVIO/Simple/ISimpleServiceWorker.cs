/*
 * Three lifecycle methods that a service worker exposes. With no access modifier the interface is
 * internal, so only this assembly can implement it.
 */
namespace BELBEVIO.Simple
{
    /// <summary>
    /// ISimpleServiceWorker interface used to create an structured way of making a long-running
    /// process for a windows service. The members are based on a normal
    /// setup, run, cleanup cycle
    /// </summary>
    interface ISimpleServiceWorker
    {
        void Init();
        void Run();
        void Cleanup();
    }
}
