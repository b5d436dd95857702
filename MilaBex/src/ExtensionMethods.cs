/*
 * Small standalone helpers: a generic EventArgs that carries one value, Point and PointF
 * arithmetic, squaring, array slicing, clamping, a reflection walk over fields used to test a
 * control's named field for a delegate, a bounds check on point arrays, and a WaitHandle-to-Task
 * adapter. PointF Length and Normalize build on Square and Multiply, and IsSubscribed builds on
 * GetAllFields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace MilaBex
{
    public class EventArgsGeneric<T> : EventArgs
    {
        private T _TargetObject;

        public EventArgsGeneric(T target)
        {
            _TargetObject = target;
        }

        public T TargetObject
        {
            get { return _TargetObject; }
            set { _TargetObject = value; }
        }
    }

    public static class ExtensionFunctions
    {
        /// <summary>
        /// Joins the type name and the value's text with an underscore, so an enum value Mode.Fast
        /// gives "Mode_Fast".
        /// </summary>
        public static string ToResourceName<T>(this T value) where T : struct
        {
            return typeof (T).Name + "_" + value;
        }

        #region Point math

        public static Point Add(this Point left, Point right)
        {
            return new Point(left.X + right.X, left.Y + right.Y);
        }

        public static Point Subtract(this Point left, Point right)
        {
            return new Point(left.X - right.X, left.Y - right.Y);
        }

        public static float Length(this Point pt)
        {
            return (float) Math.Sqrt(pt.X*pt.X + pt.Y*pt.Y);
        }

        #endregion

        #region PointF math

        public static PointF Add(this PointF left, PointF right)
        {
            return new PointF(left.X + right.X, left.Y + right.Y);
        }

        public static PointF Subtract(this PointF left, PointF right)
        {
            return new PointF(left.X - right.X, left.Y - right.Y);
        }

        /// <summary>
        /// Scales by 1/length, so (3, 4) becomes (0.6, 0.8); a zero vector gives an infinite scale
        /// and NaN components.
        /// </summary>
        public static PointF Normalize(this PointF p)
        {
            float len = p.Length();
            return p.Multiply(1/len);
        }

        public static PointF Multiply(this PointF pt, float s)
        {
            return new PointF(pt.X*s, pt.Y*s);
        }

        public static PointF Multiply(this PointF pt, float sx, float sy)
        {
            return new PointF(pt.X*sx, pt.Y*sy);
        }

        public static float Length(this PointF pt)
        {
            return (float) Math.Sqrt(Square(pt.X) + Square(pt.Y));
        }

        #endregion

        #region Fast square

        public static int Square(this int value)
        {
            return value*value;
        }

        public static float Square(this float value)
        {
            return value*value;
        }

        public static double Square(this double value)
        {
            return value*value;
        }

        #endregion

        #region Sub Array

        /// <summary>
        /// Copies length elements from index into a new array; Array.Copy throws when index plus
        /// length runs past the end of data.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);

            return result;
        }

        #endregion

        #region Clamp

        /// <summary>
        /// The upper bound is applied first, then the lower, so when min exceeds max the result is
        /// min: Clamp(5, 10, 0) gives Min(0, 5) = 0, then Max(10, 0) = 10.
        /// </summary>
        public static float Clamp(this float value, float min, float max)
        {
            float val = Math.Min(max, value);
            val = Math.Max(min, val);
            return val;
        }

        #endregion

        /// <summary>
        /// DeclaredOnly limits each level to its own fields, and climbing BaseType adds base-class
        /// private fields that GetFields would otherwise skip; results run from the given type
        /// upward and stop when BaseType is null.
        /// </summary>
        public static IEnumerable<FieldInfo> GetAllFields(Type t)
        {
            if (t == null)
                return Enumerable.Empty<FieldInfo>();

            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            return t.GetFields(flags).Concat(GetAllFields(t.BaseType));
        }

        /// <summary>
        /// Takes the first field with this name, searching from the control's own type toward its
        /// bases, and reports whether its current value is non-null.
        /// </summary>
        public static bool IsSubscribed(this Control controlObject, string field)
        {
            var allFields = GetAllFields(controlObject.GetType());
            var eventInfo = allFields.Where(p => p.Name == field).FirstOrDefault();

            var eventDelegate = eventInfo.GetValue(controlObject);
            return eventDelegate != null;
        }

        /// <summary>
        /// Bounds are inclusive, so a point on an edge passes; a null array fails and an empty one
        /// passes.
        /// </summary>
        public static bool IsGdiValid(this PointF[] points, RectangleF bounds)
        {
            if (points == null)
                return false;

            for (int n = 0; n < points.Length; ++n)
            {
                if (points[n].X < bounds.Left)
                    return false;

                if (points[n].X > bounds.Right)
                    return false;

                if (points[n].Y < bounds.Top)
                    return false;

                if (points[n].Y > bounds.Bottom)
                    return false;
            }

            return true;
        }

        #region AsTask extension method

        public static Task AsTask(this WaitHandle handle)
        {
            return AsTask(handle, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// The wait fires once: on timeout the task is cancelled, on signal it completes with null,
        /// and the continuation unregisters the wait however the task ends.
        /// </summary>
        public static Task AsTask(this WaitHandle handle, TimeSpan timeout)
        {
            var tcs = new TaskCompletionSource<object>();
            var registration = ThreadPool.RegisterWaitForSingleObject(handle, (state, timedOut) =>
            {
                var localTcs = (TaskCompletionSource<object>)state;
                if (timedOut)
                    localTcs.TrySetCanceled();
                else
                    localTcs.TrySetResult(null);
            }, tcs, timeout, executeOnlyOnce: true);
            tcs.Task.ContinueWith((_, state) => ((RegisteredWaitHandle)state).Unregister(null), registration, TaskScheduler.Default);
            return tcs.Task;
        }

        #endregion
    }

}
