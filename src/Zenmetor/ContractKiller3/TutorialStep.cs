/*
 * Base class for one tutorial step, which its owner drives in a fixed order: SetHUDProvider,
 * Prepare and Start, then Update and Completed on each tick, then Finish. Subclasses supply
 * OnStart, OnFinish and IsComplete, and may override OnPrepare, OnUpdate, Text and the
 * chapter-skip check. The protected helpers reach the HUD through the provider and show, hide or
 * lock groups of tutorial elements by ItemType.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public abstract class TutorialStep
    {
        ITutorialHUDProvider _hudProvider;

        private readonly TutorialData.Step _type;
        /// <summary>
        /// Turns true after OnStart returns and is never reset; Update, Completed and the skip
        /// check stay inert until then.
        /// </summary>
        private bool _started;
        private string _localizedText;

        protected abstract void OnStart();
        protected abstract void OnFinish();
        protected abstract bool IsComplete();

        /// <summary>
        /// A step built without a type counts as Interim.
        /// </summary>
        public TutorialStep() : this(TutorialData.Step.Interim) { }
        public TutorialStep(TutorialData.Step stepType)
        {
            _type = stepType;
            _started = false;
        }

        protected virtual void OnPrepare() { }
        protected virtual void OnUpdate() { }

        protected virtual string Text() { return null; }

        protected virtual bool IsNeedToSkipToTheNextChapter() { return false; }

        public void Prepare()
        {
            OnPrepare();
        }

        /// <summary>
        /// Setting the flag after OnStart means a completion query made from inside OnStart still
        /// answers false.
        /// </summary>
        public void Start()
        {
            OnStart();
            _started = true;
        }

        public void Finish()
        {
            OnFinish();
        }

        /// <summary>
        /// False before Start, whatever IsComplete would say.
        /// </summary>
        public bool Completed() {
            return _started && IsComplete();
        }

        public bool NeedToSkipToTheNextChapter() {
            return _started && IsNeedToSkipToTheNextChapter();
        }

        public void Update() {
            if (_started) {
                OnUpdate();
            }
        }

        public void SetHUDProvider(ITutorialHUDProvider hudProvider) {
            _hudProvider = hudProvider;
        }

        // Properties and methods:

        public TutorialData.Step Type { get { return _type; } }

        /// <summary>
        /// Steps whose Text returns null keep any earlier localized text.
        /// </summary>
        public void Localize(ITutorialLocalizer localizer)
        {
            string text = Text();

            if (text != null) {
                _localizedText = localizer.Localize(text);
            }
        }

        /// <summary>
        /// Needs SetHUDProvider first; before that, the provider is null.
        /// </summary>
        protected TutorialHUD hud { get { return _hudProvider.hud; } }

        protected string LocalizedText { get { return _localizedText; } }

        /// <summary>
        /// Hides and locks every element, then re-shows and unlocks the health bar, its background
        /// and the weapon; the bulk calls must come first or they would undo these. Every ItemType
        /// named here must have been collected, since lookups by type throw otherwise.
        /// </summary>
        protected void HideAll() {
            hud.Hands.Hide();
            hud.Arrow.Hide();

            // Message is the only HUD part checked for null here.
            if (hud.Message != null) {
                hud.Message.HideImmediate();
            }

            hud.Elements.SetAllVisible(false);
            hud.Elements.SetAllLocked(true);

            Hide(TutorialElements.ItemType.MedkitButton);
            Hide(TutorialElements.ItemType.ManaBar);

            ShowAndUnlock(TutorialElements.ItemType.HealthBar);
            ShowAndUnlock(TutorialElements.ItemType.HealthManaBarsBackground);
            ShowAndUnlock(TutorialElements.ItemType.Weapon);
        }

        /// <summary>
        /// Mirrors HideAll: everything is shown and unlocked, then the medkit and mana bar are
        /// hidden again.
        /// </summary>
        protected void ShowAll() {
            hud.Hands.Hide();
            hud.Arrow.Hide();

            if (hud.Message != null) {
                hud.Message.HideImmediate();
            }

            hud.Elements.SetAllVisible(true);
            hud.Elements.SetAllLocked(false);

            Hide(TutorialElements.ItemType.MedkitButton);
            Hide(TutorialElements.ItemType.ManaBar);
        }

        protected void LockAll() {
            hud.Elements.SetAllLocked(true);
        }

        protected void HideConsumables() {
            Hide(TutorialElements.ItemType.LawRocketButton);
            Hide(TutorialElements.ItemType.KnifeButon);
            Hide(TutorialElements.ItemType.StickyButon);
        }

        protected void HideCovers() {
            Hide(TutorialElements.ItemType.ChangeCoverLeft);
            Hide(TutorialElements.ItemType.ChangeCoverRight);
            Hide(TutorialElements.ItemType.ChangeCoverForward);
        }

        protected void HideScope() {
            Hide(TutorialElements.ItemType.ZoomButton);
        }

        protected void HideWeaponSwitch() {
            Hide(TutorialElements.ItemType.SwitchWeaponButton);
        }

        protected void Show(TutorialElements.ItemType itemType) {
            hud.Elements.SetVisible(itemType, true);
        }

        protected void Hide(TutorialElements.ItemType itemType) {
            hud.Elements.SetVisible(itemType, false);
        }

        protected void ShowAndUnlock(TutorialElements.ItemType itemType) {
            hud.Elements.SetVisible(itemType, true);
            hud.Elements.SetLocked(itemType, false);
        }

        protected void ShowAndLock(TutorialElements.ItemType itemType) {
            hud.Elements.SetVisible(itemType, true);
            hud.Elements.SetLocked(itemType, true);
        }

        /// <summary>
        /// The rotation lock goes through TouchInput, not through the element index.
        /// </summary>
        protected void LockRotation() {
            hud.TouchInput.SetLocked(true);
        }

        protected void UnlockRotation() {
            hud.TouchInput.SetLocked(false);
        }
    }
}
