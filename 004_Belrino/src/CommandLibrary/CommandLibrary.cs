/*
 * Declares the delegate and interface types for commands: conditions, time-stepped actions, easing
 * functions, coroutines that yield command steps, and interpolation between two values by a
 * parameter t.
 */
using System.Collections.Generic;

namespace CommandLibrary
{
    //Command Types
    public delegate bool CommandCondition();
    /// <summary>
    /// The deltaTime argument is passed by ref, so a command can change the caller's value.
    /// </summary>
    public delegate bool CommandDelegate(ref double deltaTime, string name = "");
    public delegate bool CommandWhile(double elapsedTime);
    public delegate void CommandDo();
    public delegate void CommandDuration(double t);
    public delegate double CommandEase(double t);
    public delegate IEnumerator<CommandDelegate> CommandCoroutine();

    public interface IInterpolator<T>
    {
        T Interpolate(T startValue, T endValue, double t);
    }

    public interface IInterpolatable<T>
    {
        T GetValue();
        T Interpolate(T startValue, T endValue, double t);
    }
}
