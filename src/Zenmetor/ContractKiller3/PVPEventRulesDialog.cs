/*
 * Shows the rules of a PVP event in a scrollable modal. Create sets the localized rules title and
 * loads the event's own rules prefab, or DEFAULT_RULES_PREFAB when the event names none. It
 * instantiates that prefab and passes the event id and scroll view to its
 * PVPEventRulesDialogContent. OK closes the dialog and moves to the PVP landing screen if that
 * screen isn't already showing.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PVPEventRulesDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/PVPEventRulesDialog";
        public const string DEFAULT_RULES_PREFAB = "Assets/AssetBundles/GUI/PVPEvent/PVPEventRulesDialogContent.prefab";

        public LabelLocalization Title;
        public UIScrollView ScrollView;

        //==================================================================================================================

        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

        public static PVPEventRulesDialog Create(PVPEventRef pvpEvent)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PVPEventRulesDialog;
            dialog.Title.nonLocalizedText = Strings.GetString(pvpEvent.lid_rules_title);

            string prefabPath;

            prefabPath = string.IsNullOrEmpty(pvpEvent.rules_prefab) ? DEFAULT_RULES_PREFAB : pvpEvent.rules_prefab;

            // The instantiated content must carry a PVPEventRulesDialogContent component. Its Init
            // places the content under the scroll view.
            var go = Utils.LoadAndInstantiate(prefabPath);
            go.GetComponent<PVPEventRulesDialogContent>().Init(pvpEvent.id, dialog.ScrollView);

            dialog.Init();

            return dialog;
        }

        //==================================================================================================================

        public void OnOKTapped()
        {
            Destroy();
            // The screen switch is skipped when no ScreensManager exists or the landing screen is
            // already current.
            if (ScreensManager.Exists() && !(ScreensManager.Instance.GetCurrentScreen() is PVPLandingScreen))
                ScreensManager.Instance.SwitchTo<PVPLandingScreen>();
        }
    }
}
