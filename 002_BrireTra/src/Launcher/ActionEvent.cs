/*
 * Relays step notifications on a GameObject. OnStart, OnStep1 to OnStep4 and OnComplete each log,
 * then re-send the event under an OnAction-prefixed name to every component on the same
 * GameObject. The handlers are private, so they are reached only through Unity's name-based
 * messaging; Start and Update are empty.
 */
using UnityEngine;

namespace Launcher
{
    public class ActionEvent : MonoBehaviour
    {
        void Start()
        {

        }

        void Update()
        {

        }

        void OnStart()
        {
            Debug.Log(" ^^^^^^^^^^  ActionStart ");
            SendMessage("OnActionStart");
        }


        void OnStep1()
        {
            Debug.Log(" ^^^^^^^^^^  ActionOnStep1 ");
            SendMessage("OnActionStep1");
        }

        void OnStep2()
        {
            Debug.Log(" ^^^^^^^^^^  ActionOnStep2 ");
            SendMessage("OnActionStep2");
        }

        void OnStep3()
        {
            Debug.Log(" ^^^^^^^^^^  ActionOnStep3 ");
            SendMessage("OnActionStep3");
        }

        void OnStep4()
        {
            Debug.Log(" ^^^^^^^^^^  ActionOnStep4 ");
            SendMessage("OnActionStep4");
        }

        void OnComplete()
        {
            Debug.Log("  ^^^^^^^^ ActionComplete");
            SendMessage("OnActionComplete");
        }
    }
}
