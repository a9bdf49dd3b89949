/*
 * Four template size categories, numbered 0 to 3 in declared order.
 */
namespace Dymo
{
    public enum TemplateSize
    {
        Narrow,
        Wide,
        WideRounded,
        Custom
    }
}
