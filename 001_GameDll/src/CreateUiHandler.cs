/*
 * Declares a delegate that takes an EUiTag and a UiOpenOptionAndStyle and returns a UiBase.
 */
using System.Runtime.CompilerServices;

namespace GameDll
{
	public delegate UiBase CreateUiHandler(EUiTag tag, UiOpenOptionAndStyle optAndStyle);
}
