/*
 * Reloads the chart from the server's top visual components for the current period and shows a
 * loading box on the screen-space camera canvas during the request.
 */
using UnityEngine;
using Net = Oblarel.Triangle.Net;
using CustomComponent = Oblarel.Triangle.Models.CustomComponent;
namespace Oblarel.Triangle.General.UI
{
	public class VisualHitChart : HitChart
	{
		protected override void Refresh()
		{
			Common.UI.LoadingBox _loadingBox = Common.UI.LoadingBox.Create();
			_loadingBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceCamera).transform, false);
			_loadingBox.SetProcess(
				Localization.Get("Connection.Request")
			);
			_loadingBox.SetMessage(string.Empty);
			// Both callbacks remove the loading box before handing off to the base success or
			// error handler.
			Net.WebClient.Instance.GetTopVisualComponents(period, delegate(CustomComponent[] _components)
			{
				_loadingBox.Eliminate();
				OnReceiveTopComponentsSucceed(_components);
			}, delegate(string _error)
			{
				_loadingBox.Eliminate();
				OnReceiveTopComponentsErrored(_error);
			});
		}
	}
}
