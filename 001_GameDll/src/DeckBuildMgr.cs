/*
 * Two Unity components that react to an action's start, four steps and completion, which they
 * receive by method name. Each event is only logged, except that ResultActionEventReceiver also
 * runs a completion callback when the action completes.
 */
using UnityEngine;
using GamePlugin;

namespace GameDll{
	public class CardActionEventReceiver : MonoBehaviour
	{	
		// Use this for initialization
		void Start ()
		{
			
		}
	
		// Update is called once per frame
		void Update ()
		{
		
		}
	
		void OnActionStart()
		{
			LogUtil.Log(" ^^^^Receive^^^^^^  ActionStart ");
		}
	
		void OnActionStep1()
		{
			LogUtil.Log(" ^^^^^Receive^^^^^  ActionOnStep1 ");
		}
					
		void OnActionStep2()
		{
			LogUtil.Log(" ^^^^^Receive^^^^^  ActionOnStep2 ");
		}
	
		void OnActionStep3()
		{
			LogUtil.Log(" ^^^^^Receive^^^^^  ActionOnStep3 ");
		}
	
		void OnActionStep4()
		{
			LogUtil.Log(" ^^^^^Receive^^^^^  ActionOnStep4 ");
		}
	
		void OnActionComplete()
		{
			LogUtil.Log("  ^^^^Receive^^^^ ActionComplete");
		}
					
	}


	public class ResultActionEventReceiver : MonoBehaviour
	{	
		/// <summary>
		/// Runs on every OnActionComplete and is not cleared afterwards, so a repeated completion
		/// calls it again; null means nothing runs.
		/// </summary>
		public OnCompleteCallBack m_OnCompleteCallBack;

		// Use this for initialization
		void Start ()
		{
			
		}
	
		// Update is called once per frame
		void Update ()
		{
		
		}
	
		void OnActionStart()
		{
			LogUtil.Log(" ^^^^Receive^^^^^^  ActionStart ");
		}
	
		void OnActionStep1()
		{
			LogUtil.Log(" ^^^^^Receive^^^^^  ActionOnStep1 ");
		}
					
		void OnActionStep2()
		{
			LogUtil.Log(" ^^^^^Receive^^^^^  ActionOnStep2 ");
		}
	
		void OnActionStep3()
		{
			LogUtil.Log(" ^^^^^Receive^^^^^  ActionOnStep3 ");
		}
	
		void OnActionStep4()
		{
			LogUtil.Log(" ^^^^^Receive^^^^^  ActionOnStep4 ");
		}
	
		void OnActionComplete()
		{
			LogUtil.Log("  ^^^^Receive^^^^ ActionComplete");
			if(m_OnCompleteCallBack != null)
				m_OnCompleteCallBack();
		}		
	}
}
