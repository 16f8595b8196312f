namespace HullDelaunayVoronoi.Primitives
{
    //----------------------
    public class Vertex2 : Vertex
    {
        public float X { get { return Position[0]; } }
        public float Y { get { return Position[1]; } }
        //----------------------
        public Vertex2()
        {
            Position = new float[2];
        }
        //----------------------
        public Vertex2(float x, float y)
        {
            Position = new float[] { x, y };
        }
        //----------------------
    }
    //----------------------
}
