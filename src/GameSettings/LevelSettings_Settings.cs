/*
 * Plain serializable data holders: per-level tuning values stored as public fields, and a simple
 * 2D point whose text form shows both coordinates.
 */
using System;
using UnityEngine;

namespace GameSettings{
		[Serializable]
		public class Level{

				public float speedItemUp;
                public float speedItemDown;
				public float ballHeadForce;
				public float frequencyCoins;
				public float linearDragBall;
				public float usrGravityScale;
				public float usrSpeed;
				public float frequencyUpdateSettings;
				public float frequencyFirstUpdateEnemies;
				public float frequencyUpdateEnemies;
				public float tiredBossTime;
                public float durationDirty;
				public float speedAlertUp;
				public float speedAlertDown;
				public int nMassiveAttack;
				
			
		}
		
		[Serializable]
		public class RandomPoint {
			public float x; 	
			public float y; 

			public RandomPoint (float x, float y) {
				this.x = x;
				this.y = y;
			}
			/// <summary>
			/// For new RandomPoint(1, 2) this returns "[RandomPoint: x=1, y=2]".
			/// </summary>
			public override string ToString()
			{
				return string.Format ("[RandomPoint: x={0}, y={1}]", x, y);
			}
		}

		
}
