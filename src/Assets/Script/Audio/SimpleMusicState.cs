/// <summary>
/// Music state whose per-frame and beat hooks do nothing. At start it names itself
/// audiostatealtitudehigh, and Break stops playback and returns normalmusicstate as the next state.
/// </summary>
public class SimpleMusicState : MusicState
{
    protected override void StateUpdate()
    {
    }

    protected override void StateStart()
    {
        stateName = "audiostatealtitudehigh";
    }

    public override void Beat()
    {
    }

    public override void SixBeat()
    {
    }

    public override void EightBeat()
    {
    }

    public override string Break()
    {
        Stop();
        return "normalmusicstate";
    }

    public override float getSongPosition()
    {
        return audiosource.time;
    }
}
