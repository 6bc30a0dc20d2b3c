namespace GameDll{

}
