public class Plataform : Mover {
    public bool spiked;
    // A new platform holds no pickup yet.
    public bool empty = true;
    public bool hit;
}
