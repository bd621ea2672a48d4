/*
 * Keeps one service object per type in a dictionary: AddService checks that the object is
 * assignable to the type and then stores it, GetService returns it by exact type, and
 * RemoveService drops it.
 */
using System;
using System.Collections.Generic;

namespace LantaTix
{
	public class AppServiceProvider : IServiceProvider
	{
		private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
		public void AddService(Type serviceType, object service)
		{
			if (serviceType == null) throw new ArgumentNullException("serviceType");
			if (service == null) throw new ArgumentNullException("service");
			if (!serviceType.IsAssignableFrom(service.GetType())) throw new ArgumentException("service does not match the specified serviceType");
			// Registering the same type twice throws ArgumentException from Dictionary.Add.
			services.Add(serviceType, service);
		}
		public object GetService(Type serviceType)
		{
			if (serviceType == null) throw new ArgumentNullException("serviceType");
			// An unregistered type throws KeyNotFoundException rather than returning null.
			return services[serviceType];
		}
		public void RemoveService(Type serviceType)
		{
			if (serviceType == null) throw new ArgumentNullException("serviceType");
			services.Remove(serviceType);
		}
	}
}
