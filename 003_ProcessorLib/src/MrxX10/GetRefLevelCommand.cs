namespace MrxX10
{
}
