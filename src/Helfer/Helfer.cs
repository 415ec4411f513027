namespace Helfer
{
}
