namespace TTHelper.UI.Windows.Panels
{
}
