/*
 * Holds one game objective: a type, a target count and a running count. A constructor picks the
 * target, Activate raises it to at least 1 and pushes the first progress text to the UI. Each
 * later SetProgress call adds matching progress, refreshes the UI and, once the target is reached,
 * grants a reward and raises onComplete.
 */
using UnityEngine;
using UnityEngine.Events;

// this thing is a piece of tasks
[System.Serializable]
public class Task
{
    public string name;
	public TaskType type;
	public int difficulty;
	public int progress;

    // global task things
    [SerializeField] public UnityEvent onStart, onComplete;
    /// <summary>
    /// Default of 1; the constructors may overwrite it, and Activate raises anything below 1 back
    /// to 1.
    /// </summary>
    public int neededProgress = 1;

    /*
     * name: try to "EAT X TIMES"
     * progress: 0
     * neededProgress: random between 1 and difficulty
     * */
    public Task(TaskType _type, int _difficulty)
    {
        difficulty = _difficulty;
        type = _type;
        switch (type) {
            case TaskType.Eat:
                // Unity's integer Random.Range excludes the upper bound, so difficulty 5 yields a
                // target from 1 to 4.
                neededProgress = Random.Range(1, difficulty);
                name = "Eat " + neededProgress + " times";
                break;
            case TaskType.KillPeacefulAnimal:
                neededProgress = Random.Range(1, difficulty);
                name = "Kill " + neededProgress + " peaceful animals";
                break;
            case TaskType.KillPredator:
                neededProgress = Random.Range(1, difficulty);
                name = "Kill " + neededProgress + " predators";
                break;
            case TaskType.KillBoss:
                name = "Kill boss";
                neededProgress = 1;
                break;
            // Other types, such as None, leave name unset and keep neededProgress at 1.
            default:
                break;
        }
	}

    /*
     * name: try to "EAT X TIMES"
     * progress: 0
     * neededProgress: difficulty * baseProgress
     * */
    public Task(TaskType _type, int _difficulty, int baseProgress)
    {
        // Caps difficulty at 5 before scaling, so difficulty 7 with baseProgress 3 gives a target
        // of 15.
        difficulty = _difficulty >= 5 ? 5 : _difficulty;
        type = _type;
        neededProgress = difficulty * baseProgress;
        switch (type) {
            case TaskType.Eat:
                name = "Eat " + neededProgress + " times";
                break;
            case TaskType.KillPeacefulAnimal:
                name = "Kill " + neededProgress + " peaceful animals";
                break;
            case TaskType.KillPredator:
                name = "Kill " + neededProgress + " predators";
                break;
            case TaskType.KillBoss:
                name = "Kill " + neededProgress + " bosses";
                break;
            // Other types leave name unset.
            default:
                break;
        }
    }

    // set default progress to 0
    public void ResetProgress()
    {
        progress = 0;
    }

    // if player killed predator (or clicked 'eat' button):
    // set progress to this task (progress++);
    // return true if task is completed
    public bool SetProgress(TaskType progressType, int count)
    {
        // Only events of this task's type add progress, but the UI refresh and completion check
        // below run on every call.
        if (type == progressType)
        {
            progress += count;
        }

        UIController.Instance.SetProgress(name, progress.ToString() + "/" + neededProgress.ToString());
        
        // Completion is checked on each call, so once reached, every later call returns true and
        // requests the reward again.
        if (progress >= neededProgress)
        {
            GameRewardsController.Instance.GetReward("completeTask");
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    public Task Activate()
    {
        if (neededProgress < 1)
        {
            neededProgress = 1;
        }

        // A count of 0 adds nothing; this only shows the starting text, and for a fresh task
        // returns false because 0 is below the clamped target.
        SetProgress(TaskType.None, 0);
       
        if (onStart != null)
        {
            onStart.Invoke();
        }

        // Returns the same instance so the caller can store or chain the activated task.
        return this;
    }
}
