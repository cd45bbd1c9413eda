/*
 * Models an axis-aligned ellipse centred on the object's position, with half-width a and
 * half-height b. It gives the upper-half height for an x offset from the centre and draws the
 * shape as editor gizmos. The planets minigame reads a, b, GetYCoordinate and the transform to
 * keep a dragged planet on its orbit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EllipseRunner : GameElement
{
	
    [SerializeField]
    private float m_a;

    [SerializeField]
    private float m_b;

    [SerializeField]
    private int m_step;

    public float a
    {
        get
        {
            return this.m_a;
        }
        set
        {
            this.m_a = value;
        }
    }

    public float b
    {
        get
        {
            return this.m_b;
        }
        set
        {
            this.m_b = value;
        }
    }

    public int step
    {
        get
        {
            return this.m_step;
        }
        set
        {
            this.m_step = value;
        }
    }

    /// <summary>
    /// The setter acts only when the new value differs from the current state, because m_hidden
    /// equal to value means a change. It then flips m_hidden, makes a hidden runner ignore the
    /// mouse and raises onToggleVisible once.
    /// </summary>
    public override bool visible
    {
        get
        {
            return !this.m_hidden;
        }
        set
        {
            if (this.m_hidden == value)
            {
                this.m_hidden = !value;
                this.ignoreMouse = !value;
                if (this.onToggleVisible != null)
                {
                    this.onToggleVisible(this);
                }
            }
        }
    }

    private bool m_hidden;

    /// <summary>
    /// Solves x²/a² + y²/b² = 1 for the non-negative y. For example, with a = 4 and b = 2, x = 0
    /// gives 2 and x = 4 gives 0. It returns 0 when a is not positive, and NaN when |x| &gt; a.
    /// </summary>
    public float GetYCoordinate(float xCoordinate)
    {
        float result = 0f;
        if (this.a > 0f)
        {
            result = this.b / this.a * (float)Math.Sqrt((double)(this.a * this.a - xCoordinate * xCoordinate));
        }
        return result;
    }

    public void OnDrawGizmos()
    {
        List<Vector2> list = new List<Vector2>();
        Vector3 position = base.transform.position;
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(new Vector3(position.x - this.a, position.y), new Vector3(position.x + this.a, position.y));
        Gizmos.DrawLine(new Vector3(position.x, position.y + this.b), new Vector3(position.x, position.y - this.b));
        Gizmos.color = Color.red;
        // The upper half runs left to right. With a = 4 and step = 2 it gives x = -4, -2, 0, 2,
        // and the lower loop gives 4, 2, 0, -2. If step is 0 or less, neither loop runs and only
        // the axes are drawn.
        for (int i = -this.step; i < this.step; i++)
        {
            float xCoordinate = (float)i * (this.a / (float)this.step);
            float yCoordinate = this.GetYCoordinate(xCoordinate);
            list.Add(new Vector2(xCoordinate + position.x, yCoordinate + position.y));
        }
        for (int j = this.step; j > -this.step; j--)
        {
            float xCoordinate2 = (float)j * (this.a / (float)this.step);
            float yCoordinate2 = this.GetYCoordinate(xCoordinate2);
            list.Add(new Vector2(xCoordinate2 + position.x, -yCoordinate2 + position.y));
        }
        for (int k = 0; k < list.Count; k++)
        {
            Vector2 start = list[k];
            if (k + 1 < list.Count)
            {
                Gizmos.DrawLine(start, list[k + 1]);
            }
        }
        // Closes the outline from the first upper point to the last lower point.
        if (list.Count > 0)
        {
            Gizmos.DrawLine(list[0], list[list.Count - 1]);
        }
    }
}
