/// <summary>
/// Power-up item: finds what it acts on, applies its effect and removes itself.
/// </summary>
public interface IItem
{
}
