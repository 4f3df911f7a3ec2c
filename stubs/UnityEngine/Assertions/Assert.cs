// Stand-in for Unity's UnityEngine.Assertions: a failed assertion throws AssertionException.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage)
            : base(string.IsNullOrEmpty(userMessage) ? message : userMessage + "\n" + message) { }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition) { IsTrue(condition, null); }
        public static void IsTrue(bool condition, string message)
        {
            if (!condition) throw new AssertionException("Value was False", message);
        }

        public static void IsFalse(bool condition) { IsFalse(condition, null); }
        public static void IsFalse(bool condition, string message)
        {
            if (condition) throw new AssertionException("Value was True", message);
        }

        public static void IsNull<T>(T value) where T : class { IsNull(value, null); }
        public static void IsNull<T>(T value, string message) where T : class
        {
            if (!IsNullValue(value)) throw new AssertionException("Value was not Null: " + value, message);
        }

        public static void IsNotNull<T>(T value) where T : class { IsNotNull(value, null); }
        public static void IsNotNull<T>(T value, string message) where T : class
        {
            if (IsNullValue(value)) throw new AssertionException("Value was Null", message);
        }

        public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }
        public static void AreEqual<T>(T expected, T actual, string message)
        {
            if (!Same(expected, actual)) throw new AssertionException("Values are not equal. Expected: " + expected + " == " + actual, message);
        }

        public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }
        public static void AreNotEqual<T>(T expected, T actual, string message)
        {
            if (Same(expected, actual)) throw new AssertionException("Values are equal. Expected: " + expected + " != " + actual, message);
        }

        // A destroyed UnityEngine.Object counts as null, as its == operator says.
        private static bool IsNullValue(object value)
        {
            Object unityObject = value as Object;
            return value == null || (unityObject is not null && unityObject == null);
        }

        private static bool Same<T>(T expected, T actual)
        {
            if (expected is Object || actual is Object)
            {
                return (expected as Object) == (actual as Object);
            }
            return EqualityComparer<T>.Default.Equals(expected, actual);
        }
    }
}
