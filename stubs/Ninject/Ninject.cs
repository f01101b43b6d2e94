// Stand-in for the Ninject package, which is not served here: a small kernel that builds objects by
// constructor injection from the bindings made with Bind<T>().To(...), for Web API's dependency resolver.
//   Get/TryGet: the last binding of the type; an unbound concrete class is built on the fly;
//   an unbound interface or abstract class, or a class none of whose constructors can be served, is not resolvable
//   (Get throws ActivationException, TryGet gives null).
//   Constructor choice: of the constructors whose parameters can all be served (bound, buildable, the kernel itself,
//   or with a default value), the one with the most parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ninject.Modules;
using Ninject.Syntax;

namespace Ninject
{
	public class ActivationException : Exception
	{
		public ActivationException(string message) : base(message)
		{
		}
	}

	public interface IKernel : IBindingRoot, IDisposable
	{
		T Get<T>();
		object Get(Type service);
		object TryGet(Type service);
		IEnumerable<object> GetAll(Type service);
		bool CanResolve(Type service);
	}

	public class StandardKernel : IKernel
	{
		private readonly object _sync = new object();
		private readonly Dictionary<Type, List<Binding>> _bindings = new Dictionary<Type, List<Binding>>();
		private readonly List<IDisposable> _createdSingletons = new List<IDisposable>();

		public StandardKernel(params INinjectModule[] modules)
		{
			foreach (var module in modules ?? new INinjectModule[0])
			{
				module.OnLoad(this);
			}
		}

		public IBindingToSyntax<T> Bind<T>()
		{
			var binding = new Binding(typeof (T));
			lock (_sync)
			{
				if (!_bindings.TryGetValue(typeof (T), out var list))
				{
					_bindings[typeof (T)] = list = new List<Binding>();
				}

				list.Add(binding);
			}

			return new BindingSyntax<T>(binding);
		}

		public T Get<T>()
		{
			return (T) Get(typeof (T));
		}

		public object Get(Type service)
		{
			if (!CanResolve(service))
			{
				throw new ActivationException($"Error activating {service}: no binding is available, and the type cannot be built (no constructor whose parameters can all be served).");
			}

			return Resolve(service);
		}

		public object TryGet(Type service)
		{
			return CanResolve(service) ? Resolve(service) : null;
		}

		public IEnumerable<object> GetAll(Type service)
		{
			return GetBindings(service).Select(Activate).ToList();
		}

		public bool CanResolve(Type service)
		{
			return CanResolve(service, new HashSet<Type>());
		}

		public void Dispose()
		{
			List<IDisposable> singletons;
			lock (_sync)
			{
				singletons = _createdSingletons.ToList();
				_createdSingletons.Clear();
			}

			foreach (var singleton in singletons.AsEnumerable().Reverse())
			{
				singleton.Dispose();
			}
		}

		private IList<Binding> GetBindings(Type service)
		{
			lock (_sync)
			{
				return _bindings.TryGetValue(service, out var list) ? list.ToList() : new List<Binding>();
			}
		}

		private bool CanResolve(Type service, ISet<Type> underWay)
		{
			if (service == null)
			{
				return false;
			}

			if (IsKernelType(service))
			{
				return true;
			}

			var binding = GetBindings(service).LastOrDefault();
			if (binding != null)
			{
				return binding.IsConstant || CanBuild(binding.Implementation, underWay);
			}

			return CanBuild(service, underWay);
		}

		/// <summary>The kernel serves itself as IKernel, IBindingRoot and StandardKernel.</summary>
		private bool IsKernelType(Type service)
		{
			return service != typeof (object) && service != typeof (IDisposable) && service.IsInstanceOfType(this);
		}

		private bool CanBuild(Type type, ISet<Type> underWay)
		{
			return FindConstructor(type, underWay) != null;
		}

		private ConstructorInfo FindConstructor(Type type, ISet<Type> underWay)
		{
			if (type == null || !type.IsClass || type.IsAbstract || type.ContainsGenericParameters || type == typeof (string) || typeof (Delegate).IsAssignableFrom(type))
			{
				return null;
			}

			if (!underWay.Add(type))
			{
				return null; // a cycle
			}

			try
			{
				return type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
					.Where(constructor => constructor.GetParameters().All(parameter => parameter.HasDefaultValue || CanResolve(parameter.ParameterType, underWay)))
					.OrderByDescending(constructor => constructor.GetParameters().Length)
					.FirstOrDefault();
			}
			finally
			{
				underWay.Remove(type);
			}
		}

		private object Resolve(Type service)
		{
			if (IsKernelType(service))
			{
				return this;
			}

			// With several bindings of one service, this kernel takes the last, and CanResolve
			// judges by that one alone. Ninject's StandardKernel instead throws an
			// ActivationException when more than one binding matches a Get.
			var binding = GetBindings(service).LastOrDefault();
			return binding != null ? Activate(binding) : Build(service);
		}

		private object Activate(Binding binding)
		{
			if (binding.IsConstant)
			{
				return binding.Constant;
			}

			if (!binding.IsSingleton)
			{
				return Build(binding.Implementation);
			}

			lock (_sync)
			{
				if (binding.Instance == null)
				{
					binding.Instance = Build(binding.Implementation);
					if (binding.Instance is IDisposable disposable)
					{
						_createdSingletons.Add(disposable);
					}
				}

				return binding.Instance;
			}
		}

		private object Build(Type type)
		{
			var constructor = FindConstructor(type, new HashSet<Type>());
			if (constructor == null)
			{
				throw new ActivationException($"Error activating {type}: no constructor whose parameters can all be served.");
			}

			var arguments = constructor.GetParameters()
				.Select(parameter => parameter.HasDefaultValue && !CanResolve(parameter.ParameterType) ? parameter.DefaultValue : Resolve(parameter.ParameterType))
				.ToArray();
			try
			{
				return constructor.Invoke(arguments);
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				throw new ActivationException($"Error activating {type}: its constructor threw {ex.InnerException.GetType().Name}: {ex.InnerException.Message}");
			}
		}
	}

	internal sealed class Binding
	{
		public Binding(Type service)
		{
			Service = service;
			Implementation = service;
		}

		public Type Service { get; }
		public Type Implementation { get; set; }
		public bool IsConstant { get; set; }
		public object Constant { get; set; }
		public bool IsSingleton { get; set; }
		public object Instance { get; set; }
	}

	internal sealed class BindingSyntax<T> : IBindingToSyntax<T>, IBindingWhenInNamedWithOrOnSyntax<T>
	{
		private readonly Binding _binding;

		public BindingSyntax(Binding binding)
		{
			_binding = binding;
		}

		public IBindingWhenInNamedWithOrOnSyntax<T> To(Type implementation)
		{
			if (implementation == null || !typeof (T).IsAssignableFrom(implementation))
			{
				throw new ArgumentException($"{implementation} does not implement {typeof (T)}.", nameof(implementation));
			}

			_binding.Implementation = implementation;
			return this;
		}

		public IBindingWhenInNamedWithOrOnSyntax<T> To<TImplementation>() where TImplementation : T
		{
			return To(typeof (TImplementation));
		}

		public IBindingWhenInNamedWithOrOnSyntax<T> ToSelf()
		{
			return To(typeof (T));
		}

		public IBindingWhenInNamedWithOrOnSyntax<T> ToConstant<TImplementation>(TImplementation value) where TImplementation : T
		{
			_binding.IsConstant = true;
			_binding.Constant = value;
			return this;
		}

		public IBindingWhenInNamedWithOrOnSyntax<T> InSingletonScope()
		{
			_binding.IsSingleton = true;
			return this;
		}

		public IBindingWhenInNamedWithOrOnSyntax<T> InTransientScope()
		{
			_binding.IsSingleton = false;
			return this;
		}
	}
}

namespace Ninject.Syntax
{
	public interface IBindingRoot
	{
		IBindingToSyntax<T> Bind<T>();
	}

	public interface IBindingToSyntax<T>
	{
		IBindingWhenInNamedWithOrOnSyntax<T> To(Type implementation);
		IBindingWhenInNamedWithOrOnSyntax<T> To<TImplementation>() where TImplementation : T;
		IBindingWhenInNamedWithOrOnSyntax<T> ToSelf();
		IBindingWhenInNamedWithOrOnSyntax<T> ToConstant<TImplementation>(TImplementation value) where TImplementation : T;
	}

	public interface IBindingWhenInNamedWithOrOnSyntax<T>
	{
		IBindingWhenInNamedWithOrOnSyntax<T> InSingletonScope();
		IBindingWhenInNamedWithOrOnSyntax<T> InTransientScope();
	}
}

namespace Ninject.Modules
{
	public interface INinjectModule
	{
		IKernel Kernel { get; }
		void OnLoad(IKernel kernel);
	}

	/// <summary>A set of bindings: Load() binds them with Bind&lt;T&gt;() when the kernel loads the module.</summary>
	public abstract class NinjectModule : INinjectModule, IBindingRoot
	{
		public IKernel Kernel { get; private set; }

		public void OnLoad(IKernel kernel)
		{
			Kernel = kernel ?? throw new ArgumentNullException(nameof(kernel));
			Load();
		}

		public abstract void Load();

		public IBindingToSyntax<T> Bind<T>()
		{
			if (Kernel == null)
			{
				throw new InvalidOperationException("Bind<T>() of a module works inside Load(), once a kernel loads the module.");
			}

			return Kernel.Bind<T>();
		}
	}
}
