/// <summary>
/// UserCard.lock_flg value of a locked card (0 = not locked).
/// </summary>
public enum CardLockFlg
{
    lock_ = 1,
}
