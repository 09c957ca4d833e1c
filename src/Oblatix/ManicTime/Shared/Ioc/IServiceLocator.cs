/*
 * Resolves a service by its type; AutofacServiceLocator implements this over an Autofac container.
 */
namespace Oblatix.ManicTime.Shared.Ioc
{
    public interface IServiceLocator
    {
        T Resolve<T>();
    }
}
