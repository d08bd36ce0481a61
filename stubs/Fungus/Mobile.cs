// Stand-in for a plugin's namespace, which the game only names in usings.
namespace Fungus.Mobile
{
}
