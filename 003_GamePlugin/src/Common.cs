/*
 * Declares the callback delegate types for the GamePlugin namespace: parameterless handlers, and
 * handlers that take a Transform, a GameObject, an object, or an object plus a string.
 */
using UnityEngine;

namespace GamePlugin
{
    public delegate void AnimFinishedCallBack(Transform trans);
    public delegate void ComplLabelAction(object arg);
    public delegate void ComponentUpdateFun(Transform trans);
    public delegate void OnClickHandler();
    public delegate void OnClickHandlerParameter(GameObject go);
    public delegate void OnCompleteCallBack();
    public delegate void OnDrawLineOverText();
    public delegate void UnityActionParameter(object go);
    public delegate void UnityActionParameterInput(object go, string outStr);

}
