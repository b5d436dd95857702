/*
 * Turns a Point property of some owner object into a draggable handle: the property is captured
 * from a lambda, and Position reads and writes it through reflection. Writing raises
 * PositionChanged unless notifications are disabled. It then copies the new value to an optional
 * bound point with that point's notifications switched off. Linked handles therefore move together
 * while only the one being moved reports the change.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Point = System.Windows.Point;
using ZENRITIX.Data.Model;
using Milabex.Linq;

namespace ZENRITIX.CoreModules.Graphics.Shapes {
    public class ControlPoint : IControlPoint {
        private object owner;
        private PropertyInfo propertyInfo;
        private ControlPoint boundControlPoint;

        private bool linkToCenter;

        public event EventHandler PositionChanged;

        public ControlPointBehavior Behavior { get; private set; }

        internal bool NotificationsEnabled { get; set; }

        /// <summary>
        /// The expression must name a Point property of owner, because Position casts the reflected
        /// value to Point.
        /// </summary>
        public ControlPoint(object owner, Expression<Func<Point>> propertyExpression, ControlPointBehavior behavior = ControlPointBehavior.Notation, bool linkToCenter = false) {
            this.owner = owner;
            propertyInfo = LinqHelper.GetPropertyFromExpression(propertyExpression);
            NotificationsEnabled = true;
            Behavior = behavior;
            this.linkToCenter = linkToCenter;
        }

        public bool LinkToCenter {
            get { return linkToCenter; }
        }
        public object Owner {
            get { return owner; }
        }

        public Point Position {
            get { return (Point)propertyInfo.GetValue(owner); }
            set {
                propertyInfo.SetValue(owner, value);
                RaisePositionChanged();

                if (boundControlPoint != null) {
                    boundControlPoint.NotificationsEnabled = false;
                    boundControlPoint.Position = Position;
                    boundControlPoint.NotificationsEnabled = true;
                }
            }
        }

        /// <summary>
        /// The link is one-way and replaceable: only the most recently bound point follows this
        /// one.
        /// </summary>
        public void Bind(ControlPoint boundControlPoint) {
            this.boundControlPoint = boundControlPoint;
        }

        private void RaisePositionChanged() {
            if (NotificationsEnabled && PositionChanged != null) {
                PositionChanged(this, EventArgs.Empty);
            }
        }
    }

}
