/*
 * Runs a help window with three levels: a left column of categories from HelpDataMrg, a top row of
 * the selected category's groups, and a scrolling list of the selected group's entries. Init finds
 * every child under "Root", wires the close button and the detail panel, then calls LoadUI.
 * Turning on a left toggle rebuilds the top row through OnClickLeft, and turning on a top toggle
 * rebuilds the list through OnClickTop. Each built object carries its Help record in a
 * DataComponent. Entries with a picture get a button, and OnClickCell uses it to show that picture
 * in the detail panel. Create picks which category starts selected from the open option's
 * argument.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using GamePlugin;

namespace GameDll
{
    class HelpUI : UiBase
    {
        public Transform m_Root;
       

        public Transform m_NavLeftTem;
        public Transform m_NavTopTem;
        public Transform m_NavigationTop;
        public Transform m_NavigationLeft;

        public Transform m_ScrollView;
        public Transform m_CellTem;
        public Transform m_ScrollContent; 
        /// <summary>
        /// Category selected on open. LoadUI turns on the left entry whose m_Id equals this value
        /// as an int.
        /// </summary>
        public EHelpOpenTag m_OPenTag;

        //dialgo详情
        public Transform m_DetailsPanel;
        public Transform m_DetailsImg;

        public HelpUI()
        {
            // Default when the window is built directly; Create overwrites it.
            m_OPenTag = EHelpOpenTag.EOpenBase; 
        }

        public static HelpUI GetInstance()
        {  
            // The as cast yields null when the UI under the Help tag isn't a HelpUI.
            return UiMgr.GetInstance().GetUiByTag(EUiTag.Help) as HelpUI;
        }

        //static
        public static HelpUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            var ret = new HelpUI();
            // m_CreateArg is cast straight to the enum. To preselect anything, it must equal some
            // category's m_Id.
            ret.m_OPenTag = (EHelpOpenTag)style.m_CreateArg;
            return ret;
        }

        public override void Init()
        {
            GameObject rootObj = GetObject();
            // Every lookup below is relative to Root. If a path doesn't match the prefab,
            // FindChild returns null.
            m_Root = rootObj.transform.FindChild("Root");
            UiUtil.BtnAddOnClickListener(m_Root, "Close", OnClose); 

            m_NavigationLeft = m_Root.FindChild("NavigationLeft");
            m_NavLeftTem = m_Root.FindChild("NavLeft_Tem"); 
            m_NavTopTem = m_Root.FindChild("NavTop_Tem"); 
            m_NavigationTop = m_Root.FindChild("NavigationTop");
            m_ScrollView = m_Root.FindChild("ScrollView");
            m_CellTem = m_Root.FindChild("Content_View/Cell_Tem");
            m_ScrollContent = m_Root.FindChild("Content_View/content");

            m_DetailsPanel = m_Root.FindChild("Details_Panel");
            m_DetailsImg =  m_Root.FindChild("Details_Panel/Details_Img");
            // A click anywhere on the detail panel hides it. The panel starts hidden until
            // OnClickCell shows it.
            UiUtil.BtnAddOnClickListener(m_DetailsPanel.gameObject, OnHideDetailPanel);
            m_DetailsPanel.gameObject.SetActive(false);
            // Runs last because LoadUI uses the templates and containers found above.
            LoadUI();
        }
        public  void OnHideDetailPanel()
        {
            m_DetailsPanel.gameObject.SetActive(false);
        }

        public void LoadUI()
        {
            // Old category toggles are destroyed first, so reloading doesn't duplicate them.
            Util.SafeDestroyObjectChildren(m_NavigationLeft);

            foreach (Help help in HelpDataMrg.GetInstance().m_HelpData)
            {
                Transform navLeft = UnityEngine.Object.Instantiate(m_NavLeftTem);
                navLeft.gameObject.SetActive(true);
                // Zero-duration tweens set the clone's scale to 1 and its local z to 0 straight
                // away.
                navLeft.DOScale(new Vector3(1f, 1f, 1f), 0f);
                navLeft.DOLocalMoveZ(0f, 0f);
                navLeft.name = (help.m_Id + "");
                DataComponent dataCp = navLeft.gameObject.AddComponent<DataComponent>(); 
                dataCp.SetObject(help);
                Toggle toggleCp = navLeft.GetComponent<Toggle>();
                // The listener is replaced and isOn reset to false, so each clone starts
                // unselected whatever state the template had.
                toggleCp.onValueChanged.RemoveAllListeners(); 
                toggleCp.onValueChanged.AddListener((isChecked) =>
                {
                    if (isChecked)
                        OnClickLeft(help);
                    UiUtil.ToggleTextUpdate(toggleCp, null, true);
                });
                toggleCp.isOn = false;

                //默认选中
                if (help.m_Id == (int)this.m_OPenTag)
                {
                    // The matching category is switched on and its top row is built immediately.
                    toggleCp.isOn = true;
                    this.OnClickLeft(help);
                } 
                UiUtil.ToggleTextUpdate(toggleCp, null, false);

                // Text is set and the clone is moved under the column only after wiring;
                // OnClickLeft follows the same order.
                this.SetToggleText(navLeft, help.m_Name);
                navLeft.SetParent(m_NavigationLeft);
            }
        }

        public void OnClickLeft(Help helpData)
        {
            // Rebuilds the top row from scratch for the chosen category.
            Util.SafeDestroyObjectChildren(m_NavigationTop);

            foreach (Help helpTopData in helpData.m_Group)
            {
                Transform navTop = UnityEngine.Object.Instantiate(m_NavTopTem);
                navTop.gameObject.SetActive(true);
                navTop.DOScale(new Vector3(1f, 1f, 1f), 0f);
                navTop.DOLocalMoveZ(0f, 0f);
                navTop.name = (helpTopData.m_Id + "");
                DataComponent dataCp = navTop.gameObject.AddComponent<DataComponent>();
                dataCp.SetObject(helpTopData);
                Toggle toggleCp = navTop.GetComponent<Toggle>();
                toggleCp.onValueChanged.RemoveAllListeners();
                toggleCp.onValueChanged.AddListener((isChecked) =>
                {
                    if (isChecked)
                        OnClickTop(helpTopData);
                    UiUtil.ToggleTextUpdate(toggleCp, null, true);
                });
                toggleCp.isOn = false;
                // In every category the group with m_Id 0 is preselected, and that in turn fills
                // the entry list.
                if (helpTopData.m_Id == 0) //上面默认选中
                {
                    toggleCp.isOn = true;
                    this.OnClickTop(helpTopData);
                }
                UiUtil.ToggleTextUpdate(toggleCp, null, false);

                this.SetToggleText(navTop, helpTopData.m_Name);
                navTop.SetParent(m_NavigationTop);
            }
        }
        public void SetToggleText(Transform trans, string name)
        {
            UiUtil.SetText(trans, "Background/Text", name);
            UiUtil.SetText(trans, "Background/Text/On", name);
            UiUtil.SetText(trans, "Background/Text/Off", name);

        }
        public void OnClickTop(Help helpTopData)
        {
            // Clears the list, then creates each cell directly under the content, unlike the nav
            // clones, which are reparented afterwards.
            Util.SafeDestroyObjectChildren(m_ScrollContent);
            foreach (Help help in helpTopData.m_Group)
            {
                Transform cellObj = UnityEngine.Object.Instantiate(m_CellTem, m_ScrollContent);
                cellObj.gameObject.SetActive(true);
                cellObj.name = help.m_Id+"";
                Transform buttonObj = cellObj.FindChild("Button");
                if (buttonObj != null)
                {
                    // Only a nonzero m_Pic shows the button and attaches the Help record and click
                    // handler; otherwise the button is hidden with no listener.
                    if (help.m_Pic != 0)
                    {
                        buttonObj.gameObject.SetActive(true);

                        DataComponent dataCp = buttonObj.gameObject.AddComponent<DataComponent>();
                        dataCp.SetObject(help);
                        UiUtil.BtnAddOnClickListenerParameter(buttonObj.gameObject, OnClickCell);
                    }
                    else
                    {
                        buttonObj.gameObject.SetActive(false);
                    }
                }
              
                cellObj.FindChild("Label").gameObject.GetComponent<Text>().text = help.m_Name;

                // Content text goes through CompLabel.GetNormalString before display. Each cell
                // needs Label and Content children.
                cellObj.FindChild("Content").gameObject.GetComponent<Text>().text = CompLabel.GetNormalString(help.m_Content);
            }
        }
        public void OnClickCell(GameObject go)
        {
            // Reads back the Help stored on the button in OnClickTop. A null object returns before
            // the panel opens.
            Help helpData = (Help)go.GetComponent<DataComponent>().GetObject();
            if (helpData == null)
                return;
            Debug.Log("helpData => " + helpData.m_Pic);
            m_DetailsPanel.gameObject.SetActive(true);
            UiUtil.SetHelpPic(m_DetailsImg, helpData.m_Pic);
        }

      

        public void OnClose()
        {
            // Closing goes through UiMgr by tag rather than destroying the object here.
            UiMgr.GetInstance().CloseUi(EUiTag.Help);
        }
    }
}
