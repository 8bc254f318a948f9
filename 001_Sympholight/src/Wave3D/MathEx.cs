using System;
using System.Collections.Generic;
using System.Linq;
using Sympholight.Wave3D.Tools;
using WaveEngine.Common.Math;
using WaveEngine.Framework.Graphics;
using WaveEngine.Framework.Services;

namespace Sympholight.Wave3D
{
    /// <summary>
    /// Static helpers for the 3D preview. Angles are in radians unless a method converts them.
    /// </summary>
    public static class MathEx
    {
        private static readonly float pi = A.OF.iqd(18922);
        public static float Pi
        {
            get { return pi; }
        }

        /// <summary>
        /// Only the width and height reach the projection, so the view is always centred on the
        /// camera axis. For example, left -1, right 3 gives the same matrix as left -2, right 2.
        /// </summary>
        public static Matrix CreateOrthogonalProjectionMatrix(float left, float right, float bottom, float top, float zNearPlane, float zFarPlane)
        {
            float width = right - left;
            float height = top - bottom;

            return Matrix.CreateOrthographic(width, height, zNearPlane, zFarPlane);
        }

        public static float GetAngleBetweenVectors(Vector3 vecOne, Vector3 vecTwo)
        {
            // Vector3 is a struct, so normalizing here changes only the local copies and leaves
            // the caller's vectors as they were.
            vecOne.Normalize();
            vecTwo.Normalize();
            // Acos returns NaN when rounding pushes the dot product slightly outside [-1, 1], or
            // when a zero-length input makes normalizing produce NaN.
            var angle = (float)Math.Acos((vecOne.X * vecTwo.X) + (vecOne.Y * vecTwo.Y) + (vecOne.Z * vecTwo.Z));
            // Replaces NaN with a fixed fallback angle so callers always get a number.
            if (float.IsNaN(angle)) angle = A.OF.iqd(18858);
            return angle;
        }

        /// <summary>
        /// This is a dot product. With a unit axis it picks out one component: rotation (10, 20,
        /// 30) with UnitY gives 20.
        /// </summary>
        public static float GetValueForAxis(Vector3 rotation, Vector3 axis)
        {
            return (rotation.X * axis.X) + (rotation.Y * axis.Y) + (rotation.Z * axis.Z);
        }

        /// <summary>
        /// Unprojects the cursor at two depths to build a picking ray. The result is the point
        /// selectionDistance world units along that ray, measured from the near point.
        /// </summary>
        public static Vector3 GetMousePositionInWorld(Camera3D camera, float selectionDistance)
        {
            var mouseState = WaveServices.Input.MouseState;
            Vector3 mousePositionNear, mousePositionFar;
            mousePositionNear.X = mouseState.X;
            mousePositionNear.Y = mouseState.Y;
            mousePositionNear.Z = A.OF.iqd(18862);
            mousePositionFar.X = mouseState.X;
            mousePositionFar.Y = mouseState.Y;
            mousePositionFar.Z = A.OF.iqd(18866);

            mousePositionNear = camera.Unproject(ref mousePositionNear);
            mousePositionFar = camera.Unproject(ref mousePositionFar);

            Vector3 direction = mousePositionFar - mousePositionNear;
            // Normalized so that selectionDistance is a world distance and does not depend on how
            // far apart the two unprojected points are.
            direction.Normalize();

            return mousePositionNear + (direction * selectionDistance);
        }

        public static float DegreeToRadiant(float degree)
        {
            // The conversion is done in double and cast to float only at the end.
            return (float)(degree * A.OF.iqe(18870) / A.OF.iqe(18878));
        }

        public static float RadiantToDegree(float radiant)
        {
            return (float)(radiant * A.OF.iqd(18886) / A.OF.iqe(18890));
        }

        /// <summary>
        /// Projects the vector to a plane, assuming that the plane axes are not orthogonal to each other
        /// </summary>
        /// <param name="vector">The vector to project onto the plane</param>
        /// <param name="planeU">The first vector of the plane base.</param>
        /// <param name="planeV">The second vector of the plane base.</param>
        /// <returns>The projected vector in the plane base.</returns>
        public static Vector3 ProjectVectorToPlane(Vector3 vector, Vector3 planeU, Vector3 planeV)
        {
            return (Vector3.Dot(vector, planeU) / Vector3.Dot(planeU, planeU)) * planeU + (Vector3.Dot(vector, planeV) / Vector3.Dot(planeV, planeV)) * planeV;
        }

        /// <summary>
        /// Projects the vector to a plane assuming that the plane axes are orthogonal.
        /// </summary>
        /// <param name="vector">The vector to project onto the plane</param>
        /// <param name="planeU">The first vector of the plane base. Normalized.</param>
        /// <param name="planeV">The second vector of the plane base. Normalized.</param>
        /// <returns>The projected vector in the plane base.</returns>
        public static Vector3 ProjectVectorToPlaneOrthonormal(Vector3 vector, Vector3 planeU, Vector3 planeV)
        {
            return Vector3.Dot(vector, planeU) * planeU + Vector3.Dot(vector, planeV) * planeV;
        }

        /// <summary>
        /// Projects the given vector on one of the main coordinate axis planes
        /// </summary>
        /// <param name="vector">The vector to project into a plane</param>
        /// <param name="plane">The plane to project the vector into</param>
        /// <returns>The point in the plane base</returns>
        public static Vector3 ProjectVectorToPlane(Vector3 vector, Axes plane)
        {
            // The axes are added in X, Y, Z order, so the first flagged axis becomes U and the
            // second becomes V. For example, X|Z gives U = UnitX and V = UnitZ.
            var validAxes = new List<Vector3>();
            if (plane.HasFlag(Axes.X))
            {
                validAxes.Add(Vector3.UnitX);
            }
            if (plane.HasFlag(Axes.Y))
            {
                validAxes.Add(Vector3.UnitY);
            }
            if (plane.HasFlag(Axes.Z))
            {
                validAxes.Add(Vector3.UnitZ);
            }
            // A flag combination of the wrong size throws here, before the list is indexed.
            if (validAxes.Count != A.OF.IQ(18910))
            {
                throw new Exception(A.MF.IQ(77266));
            }
            return ProjectVectorToPlaneOrthonormal(vector, validAxes[A.OF.IQ(18914)], validAxes[A.OF.IQ(18918)]);
        }

        /// <summary>
        /// Projects the vector to another vector, simply the length of the vector.
        /// </summary>
        /// <param name="toProject">The vector to project onto the planeNormal</param>
        /// <param name="projectOn">The vector to project on</param>
        /// <returns>A vector describing the projected vector</returns>
        public static Vector3 ProjectVectorToVector(Vector3 toProject, Vector3 projectOn)
        {
            // Dividing by the squared length avoids normalizing projectOn. A zero-length projectOn
            // gives a float division by zero, which produces non-finite values rather than an
            // exception.
            return (Vector3.Dot(toProject, projectOn) / projectOn.LengthSquared()) * projectOn;
        }

        /// <summary>
        /// Gets the intersection of a ray and a plane, all in world space
        /// </summary>
        /// <param name="planePosition">The position in world space of the plane</param>
        /// <param name="planeU">The first vector defining the plane's orientation.</param>
        /// <param name="planeV">The second vector defining the plane's orientation.</param>
        /// <param name="linePosition">The source of the ray in world space.</param>
        /// <param name="lineDirection">The direction vector of the ray.</param>
        /// <returns>The point of intersection in world space.</returns>
        public static Vector3 GetIntersectionOfVectorAndPlane(Vector3 linePosition, Vector3 lineDirection, Vector3 planePosition, Vector3 planeU, Vector3 planeV)
        {
            Vector3 newPlaneNormal;
            float newPlaneD;
            // The normal from this conversion is not normalized. The solve below does not need it
            // to be, because missingD and linePlaneDot scale by the same factor.
            ConvertPlaneParameterToCoordinateForm(planePosition, planeU, planeV, out newPlaneNormal, out newPlaneD);
            return GetIntersectionOfVectorAndPlane(linePosition, lineDirection, newPlaneNormal, newPlaneD);
        }

        /// <summary>
        /// Gets the point of intersection of a ray with a plane. All in world space
        /// </summary>
        /// <param name="linePosition">The source of the ray in world space</param>
        /// <param name="lineDirection">The direction vector of the ray. Should be normalized.</param>
        /// <param name="planeNormal">The normal vector of the plane. Should be normalized.</param>
        /// <param name="planeD">The distance from the origin to the plane along the normal.</param>
        /// <returns>A vector to the intersection point in world space.</returns>
        public static Vector3 GetIntersectionOfVectorAndPlane(Vector3 linePosition, Vector3 lineDirection, Vector3 planeNormal, float planeD)
        {
            // missingD is how far the ray origin is from the plane along the normal. t is the
            // number of lineDirection steps needed to close that gap. For example, normal (0,0,1)
            // and d = 5, with origin (0,0,1) and direction (0,0,2), give missingD 4, dot 2, t 2
            // and the point (0,0,5).
            var missingD = planeD - ((linePosition.X * planeNormal.X) + (linePosition.Y * planeNormal.Y) + (linePosition.Z * planeNormal.Z));

            var linePlaneDot = (lineDirection.X * planeNormal.X) + (lineDirection.Y * planeNormal.Y) + (lineDirection.Z * planeNormal.Z);

            // A ray parallel to the plane makes linePlaneDot zero, and the result is then
            // non-finite.
            var t = missingD / linePlaneDot;

            return linePosition + (t * lineDirection);
        }

        public static Vector3? GetIntersectionOfVectorAndVector(Vector3 line1Position, Vector3 line1Direction, Vector3 line2Position, Vector3 line2Direction)
        {
            // Component-wise ratios of the two directions. When all three are equal the lines are
            // parallel, and null is returned.
            var checks = line1Direction / line2Direction;
            if (checks.X.Equals(checks.Y) && checks.X.Equals(checks.Z))
            {
                return null;
            }

            var rayOneOrigin = new Vector3(line1Position.X, line1Position.Y, line1Position.Z);
            var rayOneDirection = new Vector3(line1Direction.X, line1Direction.Y, line1Direction.Z);
            var rayTwoOrigin = new Vector3(line2Position.X, line2Position.Y, line2Position.Z);
            var rayTwoDirection = new Vector3(line2Direction.X, line2Direction.Y, line2Direction.Z);

            // Moves line 2 into a frame relative to line 1's origin and scaled by line 1's
            // direction, per component. Line 1 then has the same parameter in every component.
            rayTwoOrigin -= rayOneOrigin;
            rayTwoOrigin /= rayOneDirection;
            rayTwoDirection /= rayOneDirection;

            // t2 is solved from the X and Y components only; Z is not checked. For example, line 1
            // from (0,0,0) along (1,2,1) and line 2 from (1,0,1) along (1,1,1) give t2 = -2 and
            // the point (-1,-2,-1).
            var t2 = (rayTwoOrigin.Y - rayTwoOrigin.X) / (rayTwoDirection.X - rayTwoDirection.Y);

            return line2Position + line2Direction * t2;
        }

        /// <summary>
        /// Converts a plane given by position and two axes into a coordinates form with normal and d see http://de.wikipedia.org/wiki/Hessesche_Normalform#Abstandsberechnung_von_Punkt_und_Ebene
        /// </summary>
        /// <param name="newPlaneNormal">The vector describing the plane’s normal.</param>
        /// <param name="newPlaneD">The value telling the plane’s distance from origin in the direction of newPlaneNormal.</param>
        /// <param name="planePosition">An existing point in the plane.</param>
        /// <param name="planeU">The first vector of the plane’s base.</param>
        /// <param name="planeV">The second vector of the plane’s base.</param>
        public static void ConvertPlaneParameterToCoordinateForm(Vector3 planePosition, Vector3 planeU, Vector3 planeV, out Vector3 newPlaneNormal, out float newPlaneD)
        {
            Vector3 parameterPlaneNormal;
            Vector3 discardedPlanePosition; // The plane position is the same in the parameter form and the normal form
            // The normal is the cross product of U and V, which is not normalized. newPlaneD is
            // therefore scaled by its length. For example, U = (2,0,0), V = (0,3,0) and position
            // (0,0,1) give normal (0,0,6) and d = 6.
            ConvertPlaneParameterToNormalForm(planePosition, planeU, planeV, out discardedPlanePosition, out parameterPlaneNormal);
            ConvertPlaneNormalToCoordinateForm(discardedPlanePosition, parameterPlaneNormal, out newPlaneNormal, out newPlaneD);
        }

        /// <summary>
        /// Converts a plane given by position and two axes (parameter form) into a normal form with normal and position.
        /// See http://de.wikipedia.org/wiki/Hessesche_Normalform#Abstandsberechnung_von_Punkt_und_Ebene
        /// </summary>
        /// <param name="planePosition">An existing point in the plane.</param>
        /// <param name="planeU">The first vector of the plane base.</param>
        /// <param name="planeV">The second vector of the plane base.</param>
        /// <param name="newPlanePosition">A point in the plane.</param>
        /// <param name="newPlaneNormal">A normal of the plane.</param>
        public static void ConvertPlaneParameterToNormalForm(Vector3 planePosition, Vector3 planeU, Vector3 planeV, out Vector3 newPlanePosition, out Vector3 newPlaneNormal)
        {
            newPlaneNormal = Vector3.Cross(planeU, planeV);
            newPlanePosition = planePosition;
        }

        /// <summary>
        /// Converts a plane given by position and normal (normal form) 
        /// into the coordinate form with normal and the distance from origin in the normals direction. 
        /// See http://de.wikipedia.org/wiki/Hessesche_Normalform#Abstandsberechnung_von_Punkt_und_Ebene
        /// </summary>
        /// <param name="planePosition">An existing point in the plane.</param>
        /// <param name="planeNormal">The normal of the plane.</param>
        /// <param name="newPlaneNormal">The vector describing the plane’s normal.</param>
        /// <param name="newPlaneD">The value telling the plane’s distance from origin in the direction of newPlaneNormal.</param>
        public static void ConvertPlaneNormalToCoordinateForm(Vector3 planePosition, Vector3 planeNormal, out Vector3 newPlaneNormal, out float newPlaneD)
        {
            newPlaneNormal = planeNormal;
            newPlaneD = Vector3.Dot(planePosition, planeNormal);
        }
    }
}
