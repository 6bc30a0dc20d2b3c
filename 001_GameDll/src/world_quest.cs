namespace GameDll
{
}
