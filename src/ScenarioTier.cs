/// <summary>
/// The names make the scenario prefab paths, "Prefabs/Scenarios/Tier_1_Scenario_1".
/// </summary>
public enum ScenarioTier
{
    Tier_1,
    Tier_2,
    Tier_3,
    Tier_4
}
