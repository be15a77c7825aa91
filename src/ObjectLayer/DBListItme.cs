/*
 * Declares a list item whose value, text and selection flag are strings.
 */
namespace BriraTor.ObjectLayer
{
    public interface DBListItme
    {
        string Value { get; set; }
        string Text { get; set; }
        String Selected { get; set; }
    }
}
