/*
 * Shows the zoom button only when the newly equipped weapon has a scope. During a tutorial, the
 * attached TutorialElement must also be visible. The subscription lives from Awake to OnDestroy,
 * so hiding the button does not stop later weapon changes from reaching it.
 */
using System;
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ZoomButtonController : MonoBehaviour, Message.ISubscriber, MessagePlayerWeaponChangeStarted.ISubscriber
    {
        public void Awake()
        {
            GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
        }

        public void OnDestroy()
        {
            GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Unsubscribe(this);
        }

        public void OnPlayerWeaponChangeStarted(PlayerWeapon newWeapon)
        {
            bool enabled = newWeapon != null && newWeapon.have_scope;

            if (TutorialProps.InProgress)
            {
                enabled &= GetComponent<TutorialElement>().Visible;
            }

            gameObject.SetActive(enabled);
        }
    }
}
