/*
 * Modal dialog that lists upgraded parameters as rows of name, old value, sign and new value.
 * Create stores the list before Init, which builds the rows: the first row reuses the template and
 * each further row is a clone. Labels in a row get their text from their object names, and rows
 * are stacked so the block is centred vertically.
 */
using Zenmetor.ContractKiller3.Game;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Zenmetor.ContractKiller3
{	
	
	public class UpgradeCompletedWideDialog : ModalDialogContent
	{
        /// <summary>
        /// The parameter describes param and value which is increased.
        /// </summary>
        public class UpgradedParameter
        {
            public string p_name;
            public int p_val_last;
            public int p_val_curr;
        }

		private const string RESOURCE_PATH = "GUI/Common/Prefabs/UpgradeCompletedWideDialog";
		
		public GameObject pairNameValue;
        
        private List<UpgradedParameter> _upgradedParameters;

		public static UpgradeCompletedWideDialog Create(List<UpgradedParameter> parameters)
		{
		    var result = ModalDialog.CreateFrom(RESOURCE_PATH) as UpgradeCompletedWideDialog;			
            result._upgradedParameters = parameters;
			result.Init();			
		    return result;
		}

	    public override void Init()
	    {
	        base.Init();
	        if (pairNameValue != null && _upgradedParameters != null && 
	            _upgradedParameters.Count > 0)
	        {
	            // Rows are 100 units tall with 10-unit gaps, e.g. 3 rows span 320.
	            var height = _upgradedParameters.Count * 100 + (_upgradedParameters.Count - 1) * 10;
	            foreach (var item in _upgradedParameters)
	            {
	                var indx = _upgradedParameters.IndexOf(item);
               
	                // The first row fills the template itself; the others are copies of it.
	                var elem = indx == 0 ? pairNameValue : Utils.Instantiate(pairNameValue);

                    var texts = elem.GetComponentsInChildren<LabelLocalization>();
                    foreach(var text in texts)
                    {
                        // Roles are matched case-insensitively by substring in this order, so a
                        // label whose name contains "name" is never treated as a value or sign.
                        if(text.name.ToLower().Contains("name"))
                        {
                            text.nonLocalizedText = item.p_name;
                        }
                        else if(text.name.ToLower().Contains("valueleft"))
                        {
                            text.nonLocalizedText = string.Format("{0}", item.p_val_last);
                        }
                        else if (text.name.ToLower().Contains("valueright"))
                        {
                            text.nonLocalizedText = string.Format("{0}", item.p_val_curr);
                        }
                        else if(text.name.ToLower().Contains("sign"))


                        {
                            text.nonLocalizedText = ">";
                        }
                    }             
                    Utils.PlaceUnder(elem, pairNameValue.transform.parent);                  
                    // With 3 rows (height 320), the rows sit at y = 110, 0 and −110.
                    elem.transform.localPosition = new Vector3(0f, height / 2f - 100 * (indx + 0.5f) - indx * 10, 0);
	            }
	        }
        }
		
		public void OnContinueTapped()
		{
			Destroy();
		}
	}
}
