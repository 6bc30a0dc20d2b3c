/*
 * Hero selection screen that finds its Root child and passes that transform to m_HeroControl in
 * Init; Create leaves m_HeroControl unset, so it must be assigned before Init runs.
 */
using UnityEngine;

namespace GameDll
{
	public class HeroSelectUi : UiBase
	{
		public HeroControl m_HeroControl;

		public new GameObject GetObject()
		{
			var obj = base.GetObject();
			if (obj == null)
				return null;

			var root = obj.transform.FindChild("Root");
			if (root == null)
				return obj;

			return root.gameObject;
		}

		public HeroSelectUi()
		{
		}

		public override void Init()
		{
			m_HeroControl.OnInitRoot(GetObject().transform);
		}

		public static HeroSelectUi Create(EUiTag tag, UiOpenOptionAndStyle style)
		{
			return new HeroSelectUi();
		}
	}
}
