/// <summary> Blood effect; only spawned while Var.goreEnabled. </summary>
public class GoreEffect : GameEffect {
}
