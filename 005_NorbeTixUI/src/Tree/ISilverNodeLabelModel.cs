namespace NorbeTix.UI.Tree
{
}
