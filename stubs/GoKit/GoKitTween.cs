// Stand-in for the GoKit tween library (headless): the namespace GoKitTween, which Digger_Player.cs names in a using and uses nothing from.
namespace GoKitTween
{
	internal static class NamespaceMarker { }
}
