/*
 * Setting control kinds, numbered 0 to 3 in declaration order.
 */
namespace GameDll
{
    public enum ESettingUiType
    {
        Dropdown,
        Toggle,
        Slider,
        ToggleGroup
    }
}
