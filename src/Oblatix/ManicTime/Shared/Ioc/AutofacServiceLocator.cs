/*
 * Resolves services from the Autofac container passed in. Asking for a type that is not registered
 * makes Resolve throw ComponentNotRegisteredException.
 */
using Autofac;

namespace Oblatix.ManicTime.Shared.Ioc
{
    public class AutofacServiceLocator : IServiceLocator
    {
        private readonly IContainer container;

        public AutofacServiceLocator(IContainer container)
        {
            this.container = container;
        }

        public T Resolve<T>() => container.Resolve<T>();
    }
}
