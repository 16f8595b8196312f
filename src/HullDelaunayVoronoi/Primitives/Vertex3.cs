using System;

namespace HullDelaunayVoronoi.Primitives
{
    //----------------------
    public class Vertex3 : IVertex
    {
        public int Dimension { get { return Position.Length; } }
        public int Id { get; set; }
        public int Tag { get; set; }
        public float[] Position { get; set; }
        public float X { get { return Position[0]; } }
        public float Y { get { return Position[1]; } }
        public float Z { get { return Position[2]; } }
        public float Magnitude { get { return (float)Math.Sqrt(SqrMagnitude); } }
        //----------------------
        public float SqrMagnitude
        {
            get
            {
                float sum = 0.0f;
                for (int i = 0; i < Position.Length; i++)
                    sum += Position[i] * Position[i];
                return sum;
            }
        }
        //----------------------
        public Vertex3()
        {
            Position = new float[3];
        }
        //----------------------
        public Vertex3(float x, float y, float z)
        {
            Position = new float[] { x, y, z };
        }
        //----------------------
        public float Distance(IVertex v)
        {
            return (float)Math.Sqrt(SqrDistance(v));
        }
        //----------------------
        public float SqrDistance(IVertex v)
        {
            float sum = 0.0f;
            for (int i = 0; i < Position.Length; i++)
                sum += (Position[i] - v.Position[i]) * (Position[i] - v.Position[i]);
            return sum;
        }
        //----------------------
    }
    //----------------------
}
