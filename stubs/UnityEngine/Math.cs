/*
 * Stand-in for the Unity engine: the value types and math that the scripts use. Quaternion.Euler
 * takes degrees and rotates about z, then x, then y; Random.Range(int, int) never returns its max,
 * while Random.Range(float, float) can return either end.
 */
using System;

namespace UnityEngine {

    public struct Vector3 {
        public float x, y, z;

        public static Vector3 forward => new Vector3(0, 0, 1);

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public struct Vector4 {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public struct Quaternion {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion Euler(Vector3 euler) {
            return Multiply(Multiply(AngleAxis(euler.y, 0, 1, 0), AngleAxis(euler.x, 1, 0, 0)), AngleAxis(euler.z, 0, 0, 1));
        }

        public static Vector3 operator *(Quaternion q, Vector3 v) {
            // v + 2w(u × v) + 2u × (u × v), with u the vector part of q.
            var u = new Vector3(q.x, q.y, q.z);
            var t = Cross(u, v) * 2;
            return v + t * q.w + Cross(u, t);
        }

        private static Quaternion AngleAxis(float degrees, float ax, float ay, float az) {
            float s = MathF.Sin(degrees * Mathf.PI / 360);
            return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(degrees * Mathf.PI / 360));
        }

        private static Quaternion Multiply(Quaternion a, Quaternion b) {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        private static Vector3 Cross(Vector3 a, Vector3 b) {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Rect {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf {
        public const float PI = MathF.PI;

        public static float Clamp01(float value) { return Math.Clamp(value, 0, 1); }
    }

    public static class Random {
        /// <summary>
        /// Unity can reseed its generator through Random.InitState; this stub has no such call, so
        /// the sequence differs on every run.
        /// </summary>
        private static readonly System.Random _random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) { return _random.Next(minInclusive, maxExclusive); }

        public static float Range(float minInclusive, float maxInclusive) {
            // 2^24 + 1 evenly spaced steps, both ends included.
            return minInclusive + (maxInclusive - minInclusive) * (_random.Next(0x1000001) / (float)0x1000000);
        }
    }

    public class AnimationCurve {
        private float _timeStart, _valueStart, _timeEnd, _valueEnd;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
            return new AnimationCurve { _timeStart = timeStart, _valueStart = valueStart, _timeEnd = timeEnd, _valueEnd = valueEnd };
        }

        /// <summary>
        /// Equal start and end times make this divide by zero, so Evaluate gives NaN at that time
        /// and an end value elsewhere; Unity instead builds a single-key curve that always returns
        /// valueStart.
        /// </summary>
        public float Evaluate(float time) {
            return _valueStart + (_valueEnd - _valueStart) * Mathf.Clamp01((time - _timeStart) / (_timeEnd - _timeStart));
        }
    }
}
