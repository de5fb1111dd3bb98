/// <summary>
/// The three states a skin item can be in: not bought, bought, active.
/// </summary>
public enum SkinItemState
{
    NOT_BOUGHT,
    BOUGHT,
    ACTIVE
}
