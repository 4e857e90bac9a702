/*
 * Attaches four display flags to a serialized field, each defaulting to true.
 */
namespace LanleVan.Framework.Editor;

public class ListAttribute : UnityEngine.PropertyAttribute
{
    public bool showButtons = true;
    public bool showSize = true;
    public bool showListLabel = true;
    public bool showElementLabels = true;
}
