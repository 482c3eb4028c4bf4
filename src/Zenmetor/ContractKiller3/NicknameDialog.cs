/*
 * Runs the nickname-change dialog: it checks the name locally, sends it to the server, and handles
 * the server's answer. Create loads the prefab, initialises it, and stores the completion callback
 * and parent object. Start then fills the input with the player's current nickname. OnNameEntered
 * checks the text with CheckNickname and shows a wait modal while the change request is pending.
 * The response goes to CheckResponse. On success, Complete runs the callback and closes the
 * dialog. On failure, ShowError opens an OK dialog whose OK reselects the input.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class NicknameDialog : ModalDialogContent
	{
		public UIInput InputControl;

	    /// <summary>
	    /// Stored by Create and invoked by Complete only when _parent is still active in the
	    /// hierarchy.
	    /// </summary>
	    private Action _onNicknameChanged;
	    private UnityEngine.GameObject _parent;
	    /// <summary>
	    /// Starts true in Start and is flipped by OnDefaultNameToggled. While true, even an
	    /// unchanged nickname is submitted.
	    /// </summary>
	    private bool _leaveDefaultName;

		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/NicknameDialog";

		//==================================================================================================================

		public static NicknameDialog Create(UnityEngine.GameObject parent, Action onNicknameChanged)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NicknameDialog;
            dialog.Init();
            dialog._onNicknameChanged = onNicknameChanged;
            dialog._parent = parent;
            return dialog;
        }

		private void Start()
		{
		    _leaveDefaultName = true;
            InputControl.keyboardType = UIInput.KeyboardType.NamePhonePad;
            InputControl.value = Env.play.rules.gameState.nickname;
		}

        public void OnDefaultNameToggled()
        {
            _leaveDefaultName = !_leaveDefaultName;
        }

        public void OnNameEntered()
        {
            var nickname = InputControl.value;
            // An unchanged nickname with the flag cleared does nothing, and the dialog stays open.
            if (nickname != Env.play.rules.gameState.nickname || _leaveDefaultName)
            {
                var checkResult = CheckNickname(nickname);
                if (checkResult != null)
                {
                    ShowError(checkResult);
                    return;
                }

                // The auto resolver stays disabled until the response callback turns it back on,
                // after the response has been handled.
                Env.netflow.DisableAutoResolver();
                DialogWait.ShowModal();
                Env.play.ChangeNickname(nickname, response =>
                {
                    DialogWait.HideModal();
                    CheckResponse(response);
                    Env.netflow.EnableAutoResolver();
                }
                );
            }
        }

        private void SelectInput()
        {
            InputControl.isSelected = true;
        }

        private void CheckResponse(Cmd_changeNickname.Response response)
        {
            // Response codes not listed here leave the dialog open and show no message.
            switch (response.result)
            {
                case Cmd_changeNickname.Response.Code.OK:
                    Complete();
                    break;
                case Cmd_changeNickname.Response.Code.INVALID_NICKNAME:
                    ShowError("LID_CN_INVALID_NICKNAME");
                    break;
                case Cmd_changeNickname.Response.Code.PLAYER_ALREADY_EXISTS:
                    ShowError("LID_CN_NAME_ALREADY_EXIST");
                    break;
            }
        }

        private void Complete()
        {
            // The callback is skipped if the parent was destroyed or deactivated while the request
            // was pending. The dialog is closed either way.
            if (_parent != null && _parent.activeInHierarchy)
                _onNicknameChanged.InvokeEvent();
            Destroy();
        }

	    private void ShowError(string errorText)
        {
            // The error text arrives as a localization key, and the OK action puts focus back in
            // the input so the name can be corrected.
            StandardDialog.CreateOK(Strings.GetString("LID_CN_ERROR_TITLE"), Strings.GetString(errorText), SelectInput);
        }

        /// <summary>
        /// Returns the localization key of the first rule broken, or null if the name is valid. The
        /// checks run in order: empty, longer than 14, then anything other than ASCII letters and
        /// digits. For example, "Agent_47" has 8 characters and passes the length check, but the
        /// underscore fails the pattern.
        /// </summary>
        private static string CheckNickname(string nickname)
        {
            if (nickname.Length <= 0)
                return "LID_NICKNAME_EMPTY";
            else if (nickname.Length > 14)
                return "LID_NICKNAME_TOO_LONG";
            else if (!System.Text.RegularExpressions.Regex.IsMatch(nickname, @"^[A-Za-z0-9]+$"))
                return "LID_NICKNAME_INCORRECT_CHARACTERS";
            else return null;
        }
	}
}
