/*
 * Pending shots; ProjectileComponent copies each entry when saving and loading.
 */
using System.Collections.Generic;

namespace Messages
{
	public class ProjectileComponentState
	{
		public List<ProjectileState> projectiles = new List<ProjectileState>();
	}
}
