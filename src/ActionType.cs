/// <summary>
/// Names the kinds of scripted step; End comes first, so a default ActionType reads as End.
/// </summary>
public enum ActionType
{
    End, GameStart, GameEnd, Message, FlagMessage,
    PanelOn, PanelOff, OpenEye, HalfOpenEye, AntenOn, AntenOff, AntenSideOn, AntenSideOff,
    Q5Pyon, Q5Off, Q5OpenEye, Q5CloseEye, Select,
    MusicStart, Music2Start, Music4Start, MusicStop,
    Noise, HeartBeat, HeartBeatStop, Down, Dash, WalkStart, WalkStop, DoorGacha
}
