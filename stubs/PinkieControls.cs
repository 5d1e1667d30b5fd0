// Stand-in for the PinkieControls WinForms control library, which no registry serves here.
// DbUtils.cs names the namespace in a using line and uses nothing of it, so it stays empty.
namespace PinkieControls
{
}
