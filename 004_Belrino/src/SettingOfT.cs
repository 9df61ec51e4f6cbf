/*
 * Holds one typed value in the settings tree, with a default taken from the constructor. The Value
 * setter does nothing when the new value equals the current one. Otherwise it stores the value and
 * raises Changed through the base class, wrapping any failure in an exception that names the
 * failing step. Loading converts the dictionary string to T and can keep the larger of the stored
 * and loaded values. Saving writes the value's ToString under the identifier.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine.Assertions;

namespace Belrino
{
    public class Setting<T> : Setting
        where T : IEquatable<T>, IConvertible, IComparable<T>
    {
        public Setting(string name, T value)
        {
            Assert.IsTrue(name != null, "name != null");
            // With no prefix yet, the identifier starts equal to the name; a parent's AddSetting
            // later prefixes it.
            Name = name;
            this.value = value;
            // Kept apart from value so Reset can restore it after any number of changes.
            defaultValue = value;
        }

        // Constrain T to be convertible from string value (for dictionary conversion)

        private readonly T defaultValue;

        #region Value

        private T value;

        public T Value
        {
            get
            {
                return value;
            }
            set
            {
                // A call off the main thread is only logged with a stack trace; the assignment
                // still goes ahead.
                if (!Logger.IsMainThread())
                {
                    Logger.LogThreadDiscrepancy(new StackTrace(true).ToString());
                }

                // Equal values return early, so no Changed event fires and parents are not
                // notified. If Equals throws, the setter always rethrows, either wrapping the
                // original exception or wrapping the error raised while building the diagnostic
                // text.
                try
                {
                    // Clean exception handling to sort out
                    //  "System.FormatException: Index (zero based) cannot be negative."
                    if (Equals(value, this.value))
                    {
                        return;
                    }
                }
                catch (Exception exception)
                {
                    bool IsNotThrown = false;
                    var exceptionString = "this.value.Equals(value)";
                    try
                    {
                        exceptionString += " | this: " + this;
                        exceptionString += " | this.value: " + this.value;
                        exceptionString += " | value: " + value;
                        exceptionString += " | object.Equals(value, this.value): " + Equals(value, this.value);
                    }
                    catch(Exception e)
                    {
                        IsNotThrown = true;
                        throw new Exception(exceptionString, e);
                    }
                    finally
                    {
                        if (!IsNotThrown)
                        {
                            throw new Exception(exceptionString, exception);
                        }
                    }
                }

                try
                {
                    this.value = value;
                }
                catch (Exception exception)
                {
                    var exceptionString = "this.value = value";
                    // The inner throw is caught and wrapped once more, so the original exception
                    // sits two levels down under this message.
                    try
                    {
                        exceptionString += " | this: " + this;
                        exceptionString += " | this.value: " + this.value;
                        exceptionString += " | value: " + value;
                        throw new Exception(exceptionString, exception);
                    }
                    catch (Exception e)
                    {
                        throw new Exception(exceptionString, e);
                    }
                }

                try
                {
                    // Changed handlers run inside this call, so an exception from any listener up
                    // the tree surfaces here, wrapped.
                    OnChanged(this);
                }
                catch (Exception exception)
                {
                    var exceptionString = "OnChanged(this)";
                    try
                    {
                        exceptionString += " | this: " + this;
                        throw new Exception(exceptionString, exception);
                    }
                    catch (Exception e)
                    {
                        throw new Exception(exceptionString, e);
                    }
                }
            }
        }

        #endregion Value

        public override string ValueString()
        {
            return Value.ToString();
        }

        public override void LoadFromDictionary(IDictionary<string, string> dict, bool merge = false)
        {
            Assert.IsTrue(StringIdentifier != null, "StringIdentifier != null");
            // A missing key keeps the current value.
            if (!dict.ContainsKey(StringIdentifier))
            {
                return;
            }

            try
            {
                // Convert.ChangeType parses the stored string; a string that cannot convert throws
                // and lands in the catch below.
                var loadedValue = (T)Convert.ChangeType(dict[StringIdentifier], typeof(T));
                if (merge)
                {
                    // With merge, the larger value wins: a current 500 and a stored "300" keep
                    // 500, while without merge the value becomes 300.
                    loadedValue = Value.CompareTo(loadedValue) > 0 ? Value : loadedValue;
                }

                // Going through Value means Changed fires only if the result differs from the
                // current value.
                Value = loadedValue;
            }
            catch (Exception exception)
            {
                // Conversion errors and errors from the setter or its listeners are logged with
                // the identifier instead of thrown, so a parent's loop over its other children
                // carries on.
                Logger.Log(Logger.LogCode.SettingCannotBeLoaded, "Exception: " + exception,
                    GetType().Name + " | " + StringIdentifier);
            }
        }

        public override void SaveToDictionary(IDictionary<string, string> dict)
        {
            Assert.IsTrue(StringIdentifier != null, "StringIdentifier != null");
            dict[StringIdentifier] = ValueString();
        }

        public override void Reset()
        {
            // Goes through the setter, so Changed fires only when the value differed from the
            // default.
            Value = defaultValue;
        }
    }
}
