using System;
using System.Runtime.InteropServices;

namespace OutlookPlugin.Framework.BL
{
    /// <summary>
    /// Holds an Outlook object for a using block and releases it at its end, when it is a COM object.
    /// </summary>
    public sealed class ComObjectWrapper<T> : IDisposable
    {
        public ComObjectWrapper(T resource)
        {
            Resource = resource;
        }

        public T Resource { get; }

        public void Dispose()
        {
            ComObjectExtensions.ReleaseComObject(Resource);
        }
    }

    public static class ComObjectExtensions
    {
        /// <summary>Wraps the object, null included, for a using block.</summary>
        public static ComObjectWrapper<T> WithComCleanup<T>(this T resource)
        {
            return new ComObjectWrapper<T>(resource);
        }

        /// <summary>
        /// Releases the object, or a wrapper's object, when it is a COM object; anything else, null
        /// included, is left alone.
        /// </summary>
        public static void ReleaseComObject(this object resource)
        {
            if (resource != null && resource.GetType().IsGenericType && resource.GetType().GetGenericTypeDefinition() == typeof(ComObjectWrapper<>))
                ((IDisposable)resource).Dispose();
            else if (resource != null && Marshal.IsComObject(resource))
                Marshal.ReleaseComObject(resource);
        }
    }
}
