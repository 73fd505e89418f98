/*
 * Builds and reads Matrix4x4 values in place through ref extensions: axis-angle and single-axis
 * rotations, translation, identity, and recovery of Euler angles. Angles are in radians
 * throughout. Translation is written to row three (m30 to m32), and GetLoc reads it back from the
 * same cells.
 */
using UnityEngine;

namespace Zensator
{
public static class Matrix4x4Extensions {

    /// <summary>
    /// Builds an axis-angle rotation. vecDir is a copy, so normalizing it leaves the caller's
    /// vector untouched, and every cell is overwritten, so the earlier contents of p do not matter.
    /// </summary>
    public static void Rotation(this ref Matrix4x4 p, Vector3 vecDir, float angle) { 

		float	c=Mathf.Cos(angle);
		float	s=Mathf.Sin(angle);

		vecDir.Normalize();

		p.m00 = vecDir.x * vecDir.x * (1 - c) + c;
		p.m01 = vecDir.x * vecDir.y * (1 - c) - vecDir.z * s;
		p.m02 = vecDir.x * vecDir.z * (1 - c) + vecDir.y * s;

		p.m10 = vecDir.y * vecDir.x * (1 - c) + vecDir.z * s;
		p.m11 = vecDir.y * vecDir.y * (1 - c) + c;
		p.m12 = vecDir.y * vecDir.z * (1 - c) - vecDir.x * s;

		p.m20 = vecDir.z * vecDir.x * (1 - c) - vecDir.y * s;
		p.m21 = vecDir.z * vecDir.y * (1 - c) + vecDir.x * s;
		p.m22 = vecDir.z * vecDir.z * (1 - c) + c;

		// Clears the last column and row so the result holds a pure rotation.
		p.m03 = p.m13 = p.m23 = 0;
		p.m30 = p.m31 = p.m32 = 0;
		p.m33 = 1;
    }



    /// <summary>
    /// Each row is divided by its own length to strip scale before the angles are read, so no row
    /// may have zero length.
    /// </summary>
    public static void GetRotationRadian(this ref Matrix4x4 p, ref Vector3 vRotationAngle) {

		Vector3 v3Scale;

		Vector3 xAxis, yAxis, zAxis;

		xAxis = new Vector3(p.m00, p.m01, p.m02);
		yAxis = new Vector3(p.m10, p.m11, p.m12);
		zAxis = new Vector3(p.m20, p.m21, p.m22);


		v3Scale.x = xAxis.GetLength();
		v3Scale.y = yAxis.GetLength();
		v3Scale.z = zAxis.GetLength();


		//이건 왼손좌표계.
		float outX = p.m21 / v3Scale.z;


		float outXInSin = Mathf.Sqrt(1.0f - (outX * outX));		//오른손좌표계에서는sin -> cos

		// Near plus or minus 90 degrees on x, the y and z turns can no longer be told apart, so z
		// is fixed at 0 and y carries the whole turn.
		if (outXInSin  <  0.00001f) {

			if (outX > 0) {
				vRotationAngle.x = ( Mathf.PI / 2 );
			}
			else
			{
				vRotationAngle.x = ( -Mathf.PI / 2 );
			}
			vRotationAngle.y	= Mathf.Atan2(p.m20 / v3Scale.z, p.m00 / v3Scale.x);
			vRotationAngle.z	= 0.0f;
		}
		else
		{
			vRotationAngle.x	= Mathf.Atan2(outX, outXInSin);
			vRotationAngle.y	= Mathf.Atan2(-p.m20 / v3Scale.z, p.m22 / v3Scale.z);
			vRotationAngle.z	= Mathf.Atan2(-p.m01 / v3Scale.x, p.m11 / v3Scale.y);
		}



		//음수로 바꿔야 유니티에서 기대한 방향으로 회전이 됨 0-0.
		vRotationAngle.x *= -1;
		vRotationAngle.y *= -1;
		vRotationAngle.z *= -1;

	}


	/// <summary>
	/// Creates a translation matrix
	/// </summary>
	/// <param name="loc">The location as translation, that shall be in the matrix as translation component</param>
	public static void Translation(this ref Matrix4x4 p, Vector3 loc)
    {
        p.m00 = 1.0f;
        p.m01 = 0.0f;
        p.m02 = 0.0f;
        p.m03 = 0.0f;

        p.m10 = 0.0f;
        p.m11 = 1.0f;
        p.m12 = 0.0f;
        p.m13 = 0.0f;

        p.m20 = 0.0f;
        p.m21 = 0.0f;
        p.m22 = 1.0f;
        p.m23 = 0.0f;

        p.m30 = loc.x;
        p.m31 = loc.y;
        p.m32 = loc.z;
        p.m33 = 1.0f;



    }


    public static void MakeIdent(this ref Matrix4x4 p)
    {
        p.m00 = 1.0f;
        p.m01 = 0.0f;
        p.m02 = 0.0f;
        p.m03 = 0.0f;

        p.m10 = 0.0f;
        p.m11 = 1.0f;
        p.m12 = 0.0f;
        p.m13 = 0.0f;

        p.m20 = 0.0f;
        p.m21 = 0.0f;
        p.m22 = 1.0f;
        p.m23 = 0.0f;

        p.m30 = 0.0f;
        p.m31 = 0.0f;
        p.m32 = 0.0f;
        p.m33 = 1.0f;
    }

    public static Vector3 GetLoc(ref this Matrix4x4 p)
	{
		return new Vector3(p.m30, p.m31, p.m32);
	}


	/// <summary>
	/// Starts from identity, so anything already in p is discarded; YRotation and ZRotation do the
	/// same.
	/// </summary>
	public static void XRotation(this ref Matrix4x4 p, float theta)
    { 
        float c=Mathf.Cos(theta);
		float s=Mathf.Sin(theta);

		p = Matrix4x4.identity;
		// now modif the matrix to create x-axis rotation
		p.m11 = c;
		p.m12 = s;
		p.m21 = -s;		
		p.m22 = c;
    }

    public static void YRotation(this ref Matrix4x4 p, float theta)
    {
        float c = Mathf.Cos(theta);
        float s = Mathf.Sin(theta);

        p = Matrix4x4.identity;

        p.m00 = c;
        p.m02 = -s;
        p.m20 = s;
        p.m22 = c;
    }


    public static void ZRotation(this ref Matrix4x4 p, float theta)
	{
		float c=Mathf.Cos(theta);
		float s=Mathf.Sin(theta);

		p = Matrix4x4.identity;
		// now modif the matrix to create z-axis rotation
		p.m00 = c;
		p.m01 = s;
		p.m10 = -s;		
		p.m11 = c;

	}
}

}
