/*
 * Gives a scope its own Unity child container, so instances registered through it stay out of the
 * root container while resolution can still reach the root container's registrations. Every method
 * forwards to the child container.
 */
using System;
using Prism.Ioc;
using Prism.Unity;
using EvteTo.Horizon.Client.Controls.Mvvm;

namespace EvteTo.Horizon.Client.UI.Services
{
   public class ServiceContainer : IServiceContainer
   {
      #region Private Fields

      private UnityContainerExtension scopedContainer;

      #endregion

      #region Public Properties

      public IContainerProvider Provider => this.scopedContainer;

      #endregion

      #region Constructor

      public ServiceContainer(IContainerProvider provider)
      {
         var rootContainer = provider.GetContainer();
         // Without a root container the child is never created and Provider stays null.
         if (rootContainer != null)
         {
            // Creates a child container.
            // Registers' lifetime is same as the container it resides.
            this.scopedContainer = new UnityContainerExtension(rootContainer.CreateChildContainer());
         }
      }

      #endregion

      #region Public Methods
      
      public void Register<T>(T instance, string name = null) where T : class
      {
         this.scopedContainer.RegisterInstance(instance, name);
      }

      public T Resolve<T>()
      {
         return this.scopedContainer.Resolve<T>();
      }

      /// <summary>
      /// Each tuple supplies an instance for a constructor dependency of the given type, overriding
      /// the container's registration for that one resolve.
      /// </summary>
      public T Resolve<T>(params (Type type, object instance)[] parameters)
      {
         return this.scopedContainer.Resolve<T>(parameters);
      }

      public T Resolve<T>(string name)
      {
         return this.scopedContainer.Resolve<T>(name);
      }

      public T Resolve<T>(string name, params (Type type, object instance)[] parameters)
      {
         return this.scopedContainer.Resolve<T>(name, parameters);
      }

      #endregion
   }
}
