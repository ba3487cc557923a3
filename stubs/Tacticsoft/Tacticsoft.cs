// Stand-in for the Tacticsoft table-view library (headless): the namespace only, which Digger_Player.cs names in a using and uses nothing from.
namespace Tacticsoft
{
	internal static class NamespaceMarker { }
}
