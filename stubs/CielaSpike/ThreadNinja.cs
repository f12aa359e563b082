// Stands in for Thread Ninja (CielaSpike): StartCoroutineAsync runs the coroutine; the parts after
// Ninja.JumpBack run in the player loop here, as those after Ninja.JumpToUnity do, and every other
// yield instruction inside is honoured by the loop.
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
    public static class Ninja
    {
        public static readonly object JumpBack = new object();
        public static readonly object JumpToUnity = new object();
    }

    public enum TaskState
    {
        Init,
        Running,
        Done,
        Cancelled,
        Error
    }

    public class Task : IEnumerator
    {
        readonly IEnumerator routine;

        public Task(IEnumerator routine)
        {
            this.routine = routine;
        }

        public TaskState State { get; private set; }
        public object Current { get { return routine.Current; } }

        public bool MoveNext()
        {
            State = TaskState.Running;
            try
            {
                while (routine.MoveNext())
                    if (routine.Current != Ninja.JumpBack && routine.Current != Ninja.JumpToUnity)
                        return true;
            }
            catch
            {
                State = TaskState.Error;
                throw;
            }
            State = TaskState.Done;
            return false;
        }

        public void Reset()
        {
            routine.Reset();
        }
    }

    public static class ThreadNinjaMonoBehaviourExtensions
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
        {
            task = new Task(routine);
            return behaviour.StartCoroutine(task);
        }
    }
}
