// Stand-in for the Google Mobile Ads (AdMob) plugin: each call prints what it did. No ads are
// fetched or shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class MobileAds
    {
        public static void Initialize(string iAppId)
        {
            Debug.Log("Ads: initialized " + iAppId);
        }
    }

    public class AdRequest
    {
        public List<string> TestDevices = new List<string>();

        public class Builder
        {
            private AdRequest mRequest = new AdRequest();

            public Builder AddTestDevice(string iDeviceId)
            {
                mRequest.TestDevices.Add(iDeviceId);
                return this;
            }

            public AdRequest Build()
            {
                return mRequest;
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize("SmartBanner");
        private string mName;

        private AdSize(string iName)
        {
            mName = iName;
        }

        public override string ToString()
        {
            return mName;
        }
    }

    public class BannerView
    {
        private string mUnitId;
        private AdSize mSize;
        private AdPosition mPosition;

        public BannerView(string iUnitId, AdSize iSize, AdPosition iPosition)
        {
            mUnitId = iUnitId;
            mSize = iSize;
            mPosition = iPosition;
        }

        public void LoadAd(AdRequest iRequest)
        {
            Debug.Log("Ads: banner " + mUnitId + " (" + mSize + ", " + mPosition + ") loaded");
        }
    }

    public class InterstitialAd
    {
        private string mUnitId;
        private bool mIsLoaded;

        public InterstitialAd(string iUnitId)
        {
            mUnitId = iUnitId;
        }

        public void LoadAd(AdRequest iRequest)
        {
            mIsLoaded = true;
            Debug.Log("Ads: interstitial " + mUnitId + " loaded");
        }

        public bool IsLoaded()
        {
            return mIsLoaded;
        }

        public void Show()
        {
            mIsLoaded = false;
            Debug.Log("Ads: interstitial " + mUnitId + " shown");
        }

        public void Destroy()
        {
            mIsLoaded = false;
            Debug.Log("Ads: interstitial " + mUnitId + " destroyed");
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}
