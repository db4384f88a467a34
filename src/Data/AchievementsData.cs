/*
 * Asset holding the achievement list that DataManager.GetAchievements returns; each entry pairs an
 * active and an inactive sprite with two short id fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Data
{
	[CreateAssetMenu(fileName = "AchievementsDataContainer", menuName = "My/AchievementsData", order = 1)]
	public class AchievementsData : ScriptableObject
	{
		public List<AchievementData> achievements;
    }

    [Serializable]
    public class AchievementData
    {
        public Sprite activeImage;
        public Sprite inactiveImage;
        public short titleId;
        public short descriptionId;
    }
}
