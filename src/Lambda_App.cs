namespace Lambda_App
{
}
