namespace Velbebex.Development
{
}
