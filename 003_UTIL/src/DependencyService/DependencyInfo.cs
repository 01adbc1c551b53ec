/*
 * Registration record for DependencyService: the implementing type, a singleton flag and the
 * eagerly created instance.
 */
using System;

namespace UTIL.DependencyService
{
	internal class DependencyInfo
	{
		public bool IsSingleton;
		public object SingletonInstance;
		public Type Dependency;
	}
}
