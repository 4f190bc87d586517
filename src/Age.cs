/*
 * Per-stage settings asset for AgeAbility: body scale, ability type names to deactivate, an
 * optional material that replaces the model's own, and a multiplier for attack, movement and
 * health.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName="Age", menuName="Create new age", order=1000)]
public class Age : ScriptableObject {
    [SerializeField] List<string> abilitiesTypesToDeactivate;
    List<string> abilitiesTypesToActivate;
    [SerializeField] Material uniqueMaterial;
    [SerializeField] float scale = 1f;
    [Header("Множитель статов настраивается для каждого проекта отдельно! См. код")]
    [SerializeField] float statsMultiplier = 1f;

    public float Scale { get { return scale; } }
    /// <summary>
    /// Returns a new list on each read, so callers cannot change the serialized list through it.
    /// </summary>
    public List<string> AbilitiesTypesToDeactivate { get { return new List<string>(abilitiesTypesToDeactivate); } }
    public List<string> AbilitiesTypesToActivate { get { return new List<string>(abilitiesTypesToDeactivate); } }
    public float StatsMultiplier { get { return statsMultiplier; } }
    public Material UniqueMaterial { get { return uniqueMaterial; } }
}
