/*
 * Animates a public property or field, found by name through reflection, on any component between
 * two struct values. OnPlay resolves the member on the component's runtime type, and OnUpdate asks
 * the subclass's GetValue for the blended value and writes it, preferring the property when both
 * names match. With a null component or no matching public member, updates do nothing.
 */
using System.Reflection;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	public abstract class UIAnimationCustomField<Type> : UIAnimation where Type : struct
	{
		public Type from;
		public Type to;
		public Component component;
		public string field;

		private PropertyInfo _propertyInfo;
		private FieldInfo _fieldInfo;

		public UIAnimationCustomField<Type> Setup(Component component, string field, Type from, Type to, float delay, float duration, Interpolators.EasingType easingType)
		{
			this.component = component;
			this.field = field;
			this.from = from;
			this.to = to;

			return Setup(delay, duration, easingType) as UIAnimationCustomField<Type>;
		}

		protected override void OnPlay()
		{
			_propertyInfo = null;
			_fieldInfo = null;
			if (component != null)
			{
				_propertyInfo = component.GetType().GetProperty(field);
				_fieldInfo = component.GetType().GetField(field);
			}
		}

		protected override void OnUpdate(float factor)
		{
			Type value = GetValue(from, to, factor);
			if (_propertyInfo != null)
			{
				_propertyInfo.SetValue(component, value, null);
			}
			else if (_fieldInfo != null)
			{
				_fieldInfo.SetValue(component, value);
			}
		}

		protected abstract Type GetValue(Type from, Type to, float factor);
	}
}
