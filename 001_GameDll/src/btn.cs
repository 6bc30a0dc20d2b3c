/*
 * Handles mouse presses on a 3D object named "turn". It sinks the button while the local fighter
 * holds the turn and, on release, forwards the click to SceneObjTouchEvent. In watch mode, both
 * press and release are ignored.
 */
using UnityEngine;
using DG.Tweening;
using GameDll;

namespace GameDll
{
public class btn:MonoBehaviour{
    /// <summary>
    /// Reset on every press and set by OnMouseUpAsButton. A click is forwarded on release only
    /// while it is set.
    /// </summary>
    private bool m_isMouseUpAsButton = false;
    public void OnMouseUpAsButton()
    {
        this.m_isMouseUpAsButton = true;
    }
    public void OnMouseUp()
    {
        if (this.name == "turn")
        {
            Scene scene = Scene.Get();
            if (scene.m_IsWatchMode)
            {
                return;
            }
            if (scene.m_ActiveFighterIndex == scene.m_LocalFighterIndex
                && scene.m_SceneState == ESceneState.Action
                && scene.m_PriorityFighterIndex == scene.m_LocalFighterIndex)
            {
                Vector3 _vct = new Vector3(0,0.05f, 0.01f);
                // Finishing the press tween first makes the upward move start from the fully
                // pressed position, so the object returns exactly to its rest position.
                this.transform.DOComplete();
                this.transform.DOMove(this.transform.position + _vct, 0.1f);
            }
   
            // Forwarding depends only on the click flag, not on whose turn it is.
            if (this.m_isMouseUpAsButton)
            {
                GameDll.SceneObjTouchEvent.OnMouseDownEvent(this.name,false);
            }
               
        }
    }

    public void OnMouseExit()
    {
    }

    public void OnMouseEnter()
    {
    }

    public void OnMouseDrag()
    {
    }
 
    public void OnMouseDown()
    {
        this.m_isMouseUpAsButton = false;
 
        if (this.name == "turn")
        {
            Scene scene = Scene.Get();
            if (scene.m_IsWatchMode)
            {
                return;
            }
            if (scene.m_ActiveFighterIndex == scene.m_LocalFighterIndex
                && scene.m_SceneState == ESceneState.Action
                && scene.m_PriorityFighterIndex == scene.m_LocalFighterIndex)
            {
                Vector3 _vct = new Vector3(0, 0.05f, 0.01f);
                this.transform.DOMove(this.transform.position - _vct, 0.1f);
            }
        }
        
    }
}
}
