namespace Types
{
}
