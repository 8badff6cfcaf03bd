/*
 * Keeps one banner per placement id, created on the first load from GDTSetting's app id and the
 * placement's position id. A missing id makes creation throw. The load catches that and reports
 * the message as its error, and no banner is stored, so a later load tries again. Show and hide
 * act on an existing banner, and each banner's position request pins it to the bottom of the
 * screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using XAds.GDT.Android;
using XAds.Mediation;

namespace XAds.GDT
{
    public class GDTBannerAdapter : BannerAdapter
    {
        private Dictionary<string, IGDTBanner> _banners = new Dictionary<string, IGDTBanner>();

        private IGDTBanner CreateBannerIfNeed(string placementId)
        {
            if(_banners.ContainsKey(placementId))
            {
                return _banners[placementId];
            }

            var appID = GDTSetting.appId;
            if(string.IsNullOrEmpty(appID))
            {
                throw new Exception("Can not find appId");
            }

            var posID = GDTSetting.GetBannerPosId(placementId);
            if(string.IsNullOrEmpty(posID))
            {
                throw new Exception("Can not find posId for placement = " + placementId);
            }

            var banner = new GDTUnifiedAndroidBanner(appID, posID);
            // The position is always Bottom. On a 1080 by 1920 screen the banner height is 168, so
            // the banner is placed at y = 1920 - 168 = 1752.
            banner.SetPositionCalculateRequest(() => { UpdateBannerPosition(banner, BannerPosition.Bottom); });

            _banners.Add(placementId, banner);
            return banner;
        }

        private IGDTBanner GetBanner(string placementId)
        {
            if(_banners.ContainsKey(placementId))
            {
                return _banners[placementId];
            }

            return null;
        }

        /// <summary>
        /// Reports every placement as ready, whether or not a banner has loaded.
        /// </summary>
        public override bool IsReady(string placementId)
        {
            return true;
        }

        protected override void OnInitialize() { }

        protected override void OnRequestHide(string placementId)
        {
            var banner = GetBanner(placementId);
            if(banner != null)
            {
                banner.Hide();
            }
        }

        /// <summary>
        /// Exceptions from creation turn into a completed load whose error is the exception
        /// message, so the caller always gets its callback.
        /// </summary>
        protected override void OnRequestLoad(string placementId, UnityAction<string> completeAction)
        {
            try
            {
                var banner = CreateBannerIfNeed(placementId);
                banner.Load((string err) =>
                {
                    completeAction(err);
                });
            }
            catch(Exception e)
            {
                Debug.LogException(e);
                completeAction(e.Message);
            }
        }

        protected override void OnRequestShow(string placementId)
        {
            var banner = GetBanner(placementId);
            banner.Show();
        }

        private void UpdateBannerPosition(GDTUnifiedAndroidBanner banner, BannerPosition pos)
        {
            var screenHeight = Screen.height;
            var bannerHeight = banner.height;
            switch(pos)
            {
                case BannerPosition.Top:
                    {
                        banner.SetPosition(0, 0);
                    }
                    break;
                case BannerPosition.Bottom:
                    {
                        banner.SetPosition(0, screenHeight - bannerHeight);
                    }
                    break;
            }
        }
    }
}
