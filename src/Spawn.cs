/// <summary>
/// Adds nothing to Mover; only its type marks the spawn object.
/// </summary>
public class Spawn : Mover {
}
