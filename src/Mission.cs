/*
 * Runs tasks one at a time: Start activates the first, and Progress passes each report to the
 * current task. When SetProgress reports that task finished, the next one is activated; after the
 * last, Progress does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mission : MonoSingleton<Mission>
{
    public List<Task> tasks = new List<Task>();
    int current;

    void Start()
    {
        if (current < tasks.Count) tasks[current].Activate();
    }

    public static void Progress(TaskType type, int count = 1)
    {
        var m = Instance;
        if (m.current >= m.tasks.Count) return;
        // A finished task gives way to the next one.
        if (m.tasks[m.current].SetProgress(type, count) && ++m.current < m.tasks.Count)
            m.tasks[m.current].Activate();
    }
}
