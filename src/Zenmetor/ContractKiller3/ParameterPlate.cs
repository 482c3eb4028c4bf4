/*
 * Shows a named parameter and its value, read from the IParameterInfoProvider passed to Init. Init
 * stores the provider and id, caches the type, animates in the title, then calls the virtual
 * UpdateValue, which subclasses extend.
 */
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class ParameterPlate : MonoBehaviour
	{
		public LabelLocalization Name;
		public LabelLocalization Value;

		protected IParameterInfoProvider _infoProvider;
		
		public string Id
		{
			get;
			private set;
		}

		public string Type
		{
			get;
			private set;
		}

		public void Init(IParameterInfoProvider infoProvider, string parameterId)
		{
			_infoProvider = infoProvider;
			Id = parameterId;
			Type = _infoProvider.GetParameterType(parameterId);

			UIAnimationPresets.SetTextAndAnimate(Name, _infoProvider.GetTitleLocalizedName(Id));

			UpdateValue();
		}

		public virtual void UpdateValue()
		{
			// Infinity is checked before HasValue, so an infinite parameter shows the symbol even
			// when it has a value. A parameter with neither shows empty text.
			if (_infoProvider.IsInfinityParameter(Id))
			{
				Value.nonLocalizedText = "∞";
			}
			else if (_infoProvider.HasValue(Id))
			{
				UIAnimationPresets.SetCountAndAnimate(Value, _infoProvider.GetValue(Id));
			}
			else
			{
				Value.nonLocalizedText = string.Empty;
			}
		}
	}
}
