/// <summary>
/// The achievements, in the order of Achievements.gpgAchievementId.
/// </summary>
public enum AchievementId
{
	Invalid = -1,
	runbronze,
	runsilver,
	rungold,
	distancebronze,
	distancesilver,
	distancegold,
	flybronze,
	flysilver,
	flygold,
	coinbronze,
	coinsilver,
	coingold,
	treebronze,
	treesilver,
	treegold,
	flipbronze,
	flipsilver,
	flipgold,
	Count
}
