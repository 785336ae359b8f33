/*
 * Refreshes the hit chart with the top auditory components for the inherited period. While the
 * request runs, a loading box with the "Connection.Request" text is shown on the screen-space
 * camera canvas.
 */
namespace Oblarel.Triangle.General.UI
{
    using Oblarel.Triangle.Common.UI;
    using Oblarel.Triangle.Models;
    using Oblarel.Triangle.Net;
    using UnityEngine;

    public class AuditoryHitChart : HitChart
    {
        protected override void Refresh()
        {
            var loadingBox = Common.UI.LoadingBox.Create();
            loadingBox.transform.SetParent(Program.GetCanvas(RenderMode.ScreenSpaceCamera).transform, false);
            loadingBox.SetProcess(Localization.Get("Connection.Request"));
            loadingBox.SetMessage(string.Empty);
            // The box is removed on both success and error before the result goes to the inherited
            // handlers.
            WebClient.Instance.GetTopAuditoryComponents(period, (_c) => {
                loadingBox.Eliminate();
                OnReceiveTopComponentsSucceed(_c);
            }, (_e) => {
                loadingBox.Eliminate();
                OnReceiveTopComponentsErrored(_e);
            });
        }
    }
}
