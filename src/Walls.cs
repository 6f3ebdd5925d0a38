/// <summary>
/// Adds nothing to Mover; only its type marks a wall object.
/// </summary>
public class Walls : Mover {
}
