/// <summary>
/// Twenty-three names in declared order; Shot comes first, so its value is zero.
/// </summary>
public enum SEType
{
    Shot, Damage, EnemyAttack, Dash, GetItem, EnterPointer, Click, Buy, Talk, Sleep, Work, HeartBeat, Typing, Punch, DoorGacha, DoorBan,
    Charge, Rain, Walk,
    Bgm1, Bgm2, Bgm3, Bgm4
}
