using System;
using System.Collections.Generic;
using System.Web.Http.Dependencies;
using Ninject;

namespace Garrolor.CH.GeosProServicesApi.WebAPI.Infrastructure
{
	public class NinjectDependencyResolver : IDependencyResolver
	{
		private readonly IKernel _kernel;

		public NinjectDependencyResolver(IKernel kernel)
		{
			_kernel = kernel ?? throw new ArgumentNullException(nameof(kernel));
		}

		/// <summary>
		/// Every request gets this same resolver as its scope, so nothing is created or disposed
		/// per request.
		/// </summary>
		public IDependencyScope BeginScope()
		{
			return this;
		}

		public object GetService(Type serviceType)
		{
			// TryGet returns null for unbound types, which lets Web API fall back to its default
			// services.
			return _kernel.TryGet(serviceType);
		}

		public IEnumerable<object> GetServices(Type serviceType)
		{
			return _kernel.GetAll(serviceType);
		}

		public void Dispose()
		{
			// the kernel lives as long as the application; the per-request scope is this resolver itself
		}
	}
}
