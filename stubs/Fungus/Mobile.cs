// Stand-in for the Fungus package's Fungus.Mobile namespace, which the game only names in usings.
namespace Fungus.Mobile
{
}
