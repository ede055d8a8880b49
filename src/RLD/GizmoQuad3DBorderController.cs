/*
 * Abstract base for quad-border controllers that keeps the data object subclasses use to update
 * handles, epsilons and transforms.
 */
using UnityEngine;

namespace RLD
{
	public abstract class GizmoQuad3DBorderController : IGizmoQuad3DBorderController
	{
		protected GizmoQuad3DBorderControllerData _data;

		public abstract void UpdateHandles();
		public abstract void UpdateEpsilons(float zoomFactor);
		public abstract void UpdateTransforms(float zoomFactor);

		public GizmoQuad3DBorderController(GizmoQuad3DBorderControllerData data)
		{
			_data = data;
		}
	}

}
