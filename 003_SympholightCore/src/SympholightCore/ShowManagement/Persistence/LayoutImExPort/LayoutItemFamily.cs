/*
 * Layout item kinds: None, three DMX variants, DALI ballast or input.
 */
namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
    public enum LayoutItemFamily
    {
        None,
        DmxIntensity,
        DmxColor,
        DmxColorX,
        DaliBallast,
        DaliInput
    }
}
