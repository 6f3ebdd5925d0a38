/// <summary>
/// Adds nothing to Mover; all of its speed handling is inherited.
/// </summary>
public class Ball : Mover {
}
