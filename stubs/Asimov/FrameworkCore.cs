// Stand-in for the Asimov framework core: service exceptions and the URI path handlers.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Torritix.Asimov.FrameworkCore.Request;

namespace Torritix.Asimov.FrameworkCore
{
    /// <summary>
    /// Thrown when the service is running another operation.
    /// </summary>
    public class ServiceBusyException : Exception
    {
        /// <summary>
        /// Creates the exception with its message.
        /// </summary>
        public ServiceBusyException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Tells whether the exception, or one it wraps, is a ServiceBusyException, and gives its message.
        /// </summary>
        public static bool IsServiceBusyException(Exception ex, ref string message)
        {
            return ExceptionUtility.CheckExceptionType<ServiceBusyException>(ex, ref message);
        }
    }

    /// <summary>
    /// Thrown when the service is blocked while it initializes.
    /// </summary>
    public class ServiceBlockedException : Exception
    {
        /// <summary>
        /// Tells whether the exception, or one it wraps, is a ServiceBlockedException.
        /// </summary>
        public static bool IsExceptionServiceInit(Exception ex)
        {
            return ExceptionUtility.Find<ServiceBlockedException>(ex) != null;
        }
    }

    /// <summary>
    /// Looks through wrapped exceptions.
    /// </summary>
    public static class ExceptionUtility
    {
        /// <summary>
        /// Tells whether the exception, or one it wraps, is a T, and gives its message.
        /// </summary>
        public static bool CheckExceptionType<T>(Exception ex, ref string message) where T : Exception
        {
            T found = Find<T>(ex);
            if (found == null)
            {
                return false;
            }
            message = found.Message;
            return true;
        }

        internal static T Find<T>(Exception ex) where T : Exception
        {
            if (ex == null || ex is T)
            {
                return (T)ex;
            }
            AggregateException aggregate = ex as AggregateException;
            if (aggregate != null)
            {
                return aggregate.InnerExceptions.Select(Find<T>).FirstOrDefault(found => found != null);
            }
            return Find<T>(ex.InnerException);
        }
    }
}

namespace Torritix.Asimov.FrameworkCore.Request
{
    /// <summary>
    /// Marks a method that handles the paths matching a template such as "/Execute/{toastName}/{commandId}".
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class UriPathInvokeAttribute : Attribute
    {
        /// <summary>
        /// Creates the attribute for the template; each {name} is a path segment passed as the parameter of that name.
        /// </summary>
        public UriPathInvokeAttribute(string pathTemplate)
        {
            PathTemplate = pathTemplate;
        }

        internal string PathTemplate { get; }
    }
}

namespace Torritix.Asimov.FrameworkCore.RequestHandler
{
    /// <summary>
    /// Hands out the path handler of a URI scheme.
    /// </summary>
    public interface IUriPathHandlerFactory
    {
        IUriPathHandler GetUriPathHandler(string schema);
    }

    /// <summary>
    /// Runs the path of a URI.
    /// </summary>
    public interface IUriPathHandler
    {
        object HandlePath(string path);
    }

    /// <summary>
    /// Runs a path through the [UriPathInvoke] method of T whose template it matches.
    /// </summary>
    public class UriPathHandler<T> : IUriPathHandler where T : new()
    {
        /// <summary>
        /// Calls the method whose template matches the path, with the named segments as arguments.
        /// </summary>
        public object HandlePath(string path)
        {
            foreach (MethodInfo method in typeof(T).GetMethods())
            {
                UriPathInvokeAttribute attribute = method.GetCustomAttribute<UriPathInvokeAttribute>();
                if (attribute == null)
                {
                    continue;
                }

                string pattern = "^" + Regex.Replace(Regex.Escape(attribute.PathTemplate), @"\\\{(\w+)}", "(?<$1>[^/]+)") + "/?$";
                Match match = Regex.Match(path, pattern, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    object[] arguments = method.GetParameters().Select(parameter => (object)Uri.UnescapeDataString(match.Groups[parameter.Name].Value)).ToArray();
                    return method.Invoke(new T(), arguments);
                }
            }
            throw new ArgumentException("No handler of " + typeof(T).FullName + " matches the path '" + path + "'");
        }
    }
}
