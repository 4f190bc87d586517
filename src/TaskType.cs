/// <summary>
/// Kinds of task, with None for no task.
/// </summary>
public enum TaskType
{
    None,
    Eat,
    KillPeacefulAnimal,
    KillPredator,
    KillBoss,
    GrowUp,
    FindFemale,
    GetChildToAGroup
}
