// Stand-in for Vectrosity.VectorLine (Vectrosity): a named line object on a canvas that holds its points, colours and widths; Draw draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete, Points }

    public enum Joins { Fill, Weld, None }

    public class VectorLine
    {
        static Canvas sharedCanvas;

        // The canvas that lines go on until SetCanvas moves them; made on first use, as Vectrosity does.
        public static Canvas canvas
        {
            get
            {
                if (sharedCanvas == null)
                {
                    GameObject go = new GameObject("VectorCanvas", typeof(RectTransform));
                    sharedCanvas = go.AddComponent<Canvas>();
                }
                return sharedCanvas;
            }
        }

        GameObject lineObject;
        string lineName;
        List<Vector3> linePoints;
        Color32[] colors = new Color32[0];
        List<float> widths = new List<float>();

        public LineType lineType;
        public Joins joins;
        public float lineWidth;
        public float maxWeldDistance;
        public float capLength;
        public bool smoothColor;
        public Transform drawTransform;
        public Material material;

        public VectorLine(string name, List<Vector3> points, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None)
        {
            lineName = name;
            linePoints = points;
            lineWidth = width;
            this.lineType = lineType;
            this.joins = joins;
            color = new Color32(255, 255, 255, 255);
            lineObject = new GameObject(name, typeof(RectTransform));
            lineObject.transform.SetParent(canvas.transform, false);
            colors = FilledColors(color);
        }

        public string name
        {
            get { return lineName; }
            set
            {
                lineName = value;
                if (lineObject != null) lineObject.name = value;
            }
        }

        // The list given to the constructor, kept by reference: points added to it later belong to the line.
        public List<Vector3> points3
        {
            get { return linePoints; }
            set { linePoints = value; }
        }

        public Color32 color;

        public Color32[] lineColors { get { return colors; } }

        public List<float> lineWidths { get { return widths; } }

        public bool active
        {
            get { return lineObject != null && lineObject.activeSelf; }
            set { if (lineObject != null) lineObject.SetActive(value); }
        }

        public int layer
        {
            get { return lineObject != null ? lineObject.layer : 0; }
            set { if (lineObject != null) lineObject.layer = value; }
        }

        // One colour or width per segment: points-1 for a continuous line, points/2 for a discrete one.
        int segmentCount
        {
            get
            {
                int count = linePoints == null ? 0 : linePoints.Count;
                if (lineType == LineType.Continuous) return count > 0 ? count - 1 : 0;
                if (lineType == LineType.Discrete) return count / 2;
                return count;
            }
        }

        public void SetCanvas(Canvas canvas, bool worldPositionStays = true)
        {
            if (canvas == null || lineObject == null) return;
            lineObject.transform.SetParent(canvas.transform, worldPositionStays);
        }

        public void SetColor(Color32 color)
        {
            colors = FilledColors(color);
        }

        public void SetColors(List<Color32> lineColors)
        {
            if (lineColors == null || lineColors.Count != segmentCount)
            {
                Debug.LogError(string.Format("VectorLine.SetColors: the list must hold one colour per segment ({0}) of line \"{1}\"", segmentCount, lineName));
                return;
            }
            colors = lineColors.ToArray();
        }

        public void SetWidths(List<float> lineWidths)
        {
            if (lineWidths == null || lineWidths.Count != segmentCount)
            {
                Debug.LogError(string.Format("VectorLine.SetWidths: the list must hold one width per segment ({0}) of line \"{1}\"", segmentCount, lineName));
                return;
            }
            widths = new List<float>(lineWidths);
        }

        /// <summary>
        /// Vectrosity's Draw builds or refreshes the line's mesh from its points, colours and
        /// widths. Here the body is empty, so nothing appears on the canvas and tests can only read
        /// the stored data back.
        /// </summary>
        public void Draw()
        {
        }

        public static void Destroy(ref VectorLine line)
        {
            if (line == null) return;
            if (line.lineObject != null) Object.Destroy(line.lineObject);
            line.lineObject = null;
            line = null;
        }

        public static void Destroy(List<VectorLine> lines)
        {
            if (lines == null) return;
            for (int i = 0; i < lines.Count; i++)
            {
                VectorLine line = lines[i];
                Destroy(ref line);
                lines[i] = null;
            }
        }

        Color32[] FilledColors(Color32 c)
        {
            Color32[] filled = new Color32[segmentCount];
            for (int i = 0; i < filled.Length; i++) filled[i] = c;
            return filled;
        }
    }
}
