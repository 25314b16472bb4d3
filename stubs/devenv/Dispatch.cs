using System;
using System.Linq;
using System.Reflection;

namespace DevEnv
{
	/// <summary>
	/// Implements an EnvDTE interface over a plain object: a call goes to the object's public member of the same
	/// name (a property's getter get_X to its property X, an event's add_X to its event X);
	/// a member the object does not have throws NotImplementedException.
	/// </summary>
	public class Dispatch : DispatchProxy
	{
		private object _target;

		public static T As<T>(object target) where T : class
		{
			T proxy = Create<T, Dispatch>();
			((Dispatch)(object)proxy)._target = target;
			return proxy;
		}

		protected override object Invoke(MethodInfo method, object[] args)
		{
			MethodInfo m = _target.GetType().GetMethods().FirstOrDefault(x => x.Name == method.Name && x.GetParameters().Length == args.Length);
			if (m == null)
				throw new NotImplementedException(_target.GetType().Name + "." + method.Name);
			try
			{
				return m.Invoke(_target, args);
			}
			catch (TargetInvocationException ex)
			{
				throw ex.InnerException;
			}
		}
	}
}
