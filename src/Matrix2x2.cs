/*
 * A 2x2 matrix stored as two row vectors, built from an angle or from four raw entries, mainly
 * used to rotate the X and Z components of 3D vectors while Y passes through. The angle forms fill
 * the rows with (cos, -sin) and (sin, cos). The plain constructor and Set first replace the angle
 * with 180 minus it, while the normalRot constructor and SetNor use it as given. Equals and
 * GetHashCode compare a per-instance ID taken from a static counter, but == compares entries, so
 * equal-valued matrices can be == yet not Equals.
 */
using MExtensions;
using UnityEngine;
using System;
using System.Runtime.CompilerServices;

[Serializable]
public struct Matrix2x2 : IEquatable<Matrix2x2>
{
    Vector2 v1;
    Vector2 v2;
    public float angle;
    int ID;
    
    public Matrix2x2(float Angle) {
        angle = Angle;
        // Example: Angle 0 becomes 180 degrees, giving rows (-1, 0) and (0, -1), which negate both
        // x and z.
        Angle = (180f - Angle) * Mathf.Deg2Rad;

        float cos = Mathf.Cos(Angle);
        float sin = Mathf.Sin(Angle);

        v1 = new Vector2(cos, -sin);
        v2 = new Vector2(sin, cos);
        ID = IDCount++;
    }

    public Matrix2x2(float Angle, bool normalRot) {
        angle = Angle;
        // The bool only selects this overload. Angle 90 gives rows (0, -1) and (1, 0), mapping (1,
        // 0) to (0, 1).
        Angle *= Mathf.Deg2Rad;

        float cos = Mathf.Cos(Angle);
        float sin = Mathf.Sin(Angle);

        v1 = new Vector2(cos, -sin);
        v2 = new Vector2(sin, cos);
        ID = IDCount++;
    }

    public Matrix2x2(float a, float b, float c, float d, float Angle = -361f) {
        v1 = new Vector2(a, b);
        v2 = new Vector2(c, d);
        // -361 marks that no angle was given, so products, transposes and Abs results report angle
        // 0.
        if (Angle > -361f) {
            this.angle = Angle;
        } else {
            this.angle = 0f;
        }

        ID = IDCount++;
    }

    /// <summary>
    /// Shared by every instance. Set and SetNor change entries but keep the ID, and struct copies
    /// carry the same ID.
    /// </summary>
    static int IDCount = 0;
    public void Set(float Angle) {
        angle = Angle;
        Angle = (180f - Angle) * Mathf.Deg2Rad;

        float cos = Mathf.Cos(Angle);
        float sin = Mathf.Sin(Angle);

        v1.x = cos;
        v1.y = -sin;
        v2.x = sin;
        v2.y = cos;
    }

    public void SetNor(float Angle) {
        angle = Angle;
        Angle *= Mathf.Deg2Rad;

        float cos = Mathf.Cos(Angle);
        float sin = Mathf.Sin(Angle);

        v1.x = cos;
        v1.y = -sin;
        v2.x = sin;
        v2.y = cos;
    }

    public Matrix2x2 Abs() {
        return new Matrix2x2(MCalculations.Abs(v1.x), MCalculations.Abs(v1.y), MCalculations.Abs(v2.x), MCalculations.Abs(v2.y), -361f);
    }

    public Vector2 AxisX() {
        return new Vector2(v1.x, v2.x);
    }

    public Vector2 AxisY() {
        return new Vector2(v1.y, v2.y);
    }

    public Matrix2x2 Transpose() {
        // For angle-built matrices the transpose is the inverse rotation, so TransposeRotateXZ
        // undoes RotateXZ.
        return new Matrix2x2(v1.x, v2.x, v1.y, v2.y, -361f);
    }

	public Vector3 RotateXZ(Vector3 input) {
		Vector2 _i2 = new Vector2(input.x, input.z);
		// x feeds the first component and z the second. y is copied through unchanged.
		_i2 = this * _i2;
		return new Vector3(_i2.x, input.y, _i2.y);
	}

    public Vector2 RotateXZToVec2(Vector3 input) {
        Vector2 _i2 = new Vector2(input.x, input.z);
		return this * _i2;
	}

    public Vector3 TransposeRotateXZ(Vector3 input) {
        Vector2 _i2 = new Vector2(input.x, input.z);
        _i2 = Transpose() * _i2;
        return new Vector3(_i2.x, input.y, _i2.y);
    }

    public Vector2 TransposeRotateXZToVec2(Vector3 input) {
        Vector2 _i2 = new Vector2(input.x, input.z);
        return Transpose() * _i2;
    }

    public Vector2 RotateXZ(Vector2 input) {
        Vector2 _i2 = new Vector2(input.x, input.y);
		return this * _i2;
	}

    public override bool Equals(object obj) {
        if (!(obj is Matrix2x2)) return false;
        return ID == ((Matrix2x2)obj).ID;
    }

    public bool Equals(Matrix2x2 obj) {
        return ID == obj.ID;
    }

    public override int GetHashCode() {
        return ID;
    }

    /// <summary>
    /// Each result component is a row dotted with rhs.
    /// </summary>
    public static Vector2 operator* (Matrix2x2 m, Vector2 rhs) {
        return new Vector2(
            m.v1.x * rhs.x + m.v1.y * rhs.y,
            m.v2.x * rhs.x + m.v2.y * rhs.y
        );
    }

    public static Matrix2x2 operator* (Matrix2x2 m, Matrix2x2 rhs) {
        // Standard product m·rhs. The result gets a fresh ID and angle 0.
        return new Matrix2x2(
            m.v1.x * rhs.v1.x + m.v1.y * rhs.v2.x,
            m.v1.x * rhs.v1.y + m.v1.y * rhs.v2.y,
            m.v2.x * rhs.v1.x + m.v2.y * rhs.v2.x,
            m.v2.x * rhs.v1.y + m.v2.y * rhs.v2.y
        );
    }

    public static bool operator ==(Matrix2x2 m, Matrix2x2 rhs) {
        return m.v1 == rhs.v1 && m.v2 == rhs.v2;
    }
    
    public static bool operator !=(Matrix2x2 m, Matrix2x2 rhs) {
        return m.v1 != rhs.v1 || m.v2 != rhs.v2;
    }
}
