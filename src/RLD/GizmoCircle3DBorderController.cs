/*
 * Abstract base for circle-border controllers that keeps the data object subclasses use when
 * updating handles, epsilons and transforms.
 */
using UnityEngine;

namespace RLD
{
	public abstract class GizmoCircle3DBorderController : IGizmoCircle3DBorderController
	{
		protected GizmoCircle3DBorderControllerData _data;

		public abstract void UpdateHandles();
		public abstract void UpdateEpsilons(float zoomFactor);

		public abstract void UpdateTransforms(float zoomFactor);

		public GizmoCircle3DBorderController(GizmoCircle3DBorderControllerData controllerData)
		{
			_data = controllerData;
		}
	}

}
