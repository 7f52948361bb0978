/*
 * Offers two purchase buttons; a click creates a backend order and hands it to the platform's
 * native payment flow through CommunicationUnityToAndroid. The click disables the pressed button.
 * Both buttons are enabled again once the creation callback has passed the order to the native
 * side, or when the order stream fails. BuildOrder picks the channel string and native entry point
 * from AppConfig.targetPlatform. All three branches share the same follow-up: trace the purchase,
 * fetch the account info again, resync the scene and close the popup.
 */
using DG.Tweening;
using JsonMapper_1_0;
using LitJson;
using OTTUtils_1_0;
using Polyglot;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UniRx;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;


namespace RootScene
{
    public class ApplyOrderSpecific : MonoBehaviour
    {
        public Button btn_29;
        public Button btn_69;
        public RootScene rootScene;
     
        static public string productname = "乐知AI学习 ";
   
        public List<IDisposable> ioblist = new List<IDisposable>();
       
        /// <summary>
        /// The labels are set in code, so any text set in the scene is overwritten at start.
        /// </summary>
        void Start()
        {
            btn_29.GetComponentInChildren<Text>().text = "29元/一个月";
            btn_29.onClick.AddListener(() =>
            {
                Debug.LogError("----订单按钮点击-------" + AppConfig.targetPlatform.ToString());
                // Only the OTT target acts on a click; for any other target the click only logs
                // and the button stays enabled.
                if (AppConfig.target_duan == Target_Duan.OTT)
                {
                    // Disabling the clicked button blocks a second order for it while this one is
                    // being created.
                    btn_29.GetComponent<Button>().enabled = false;
                    BuildOrder("OTT4_1");
                }
            });


            btn_69.GetComponentInChildren<Text>().text = "69元/三个月";
            btn_69.onClick.AddListener(() =>
            {
                Debug.LogError("----订单按钮点击-------" + AppConfig.targetPlatform.ToString());
                if (AppConfig.target_duan == Target_Duan.OTT)
                {
                    btn_69.GetComponent<Button>().enabled = false;
                    BuildOrder("OTT4_2");
                }
            });
        }
        /// <summary>
        /// Handles only Mi, TMall and HuaWei. On any other platform no order is created, and the
        /// button disabled by the click is not enabled again here.
        /// </summary>
        void BuildOrder(string productName) 
        {
            // Captured by the closures: set from the response's price field and divided by 100
            // when traced, so 6900 is reported as 69.0.
            long price = -1;
            switch (AppConfig.targetPlatform)
            {
                case TargetPlatform.Mi:

                    // The backend returns price, order_serial and order_id. The native call takes
                    // its name, description and extra data from ProductStaticData, not from
                    // productName, which reaches only the backend.
                    CacheHelper.CreateOrder(productName, "Mi",AppConfig.targetPlatform.ToString(), (json) =>
                    {
                        price = json.ObjectValue["price"].IntegerValue;  //订单价格
                        var Order_serial = json.ObjectValue["order_serial"].StringValue;//订单号
                        var Order_id = json.ObjectValue["order_id"].IntegerValue;//订单id

                        //小米支付流程入口
                        CommunicationUnityToAndroid.CreateOrderMi(ProductStaticData.product_Name, Order_serial, price,
                            ProductStaticData.order_Desc, ProductStaticData.extra_Data, Order_id);
                        // Both buttons are enabled again here in the creation callback, once the
                        // order has been handed to the native side, rather than after the
                        // subscriber runs.
                        btn_29.GetComponent<Button>().enabled = true;
                        btn_69.GetComponent<Button>().enabled = true;
                        Debug.Log("channel : Mi"); 
                    }).Subscribe(_ =>
                    {
                        Debug.Log("tavi subscribe : Over");
                        TraceHelper.Buy(productName, price / 100.0);

                        // After the order stream emits, the account info is fetched again; only on
                        // success are the scene resynced and the popup closed.
                        CacheHelper.GetAccountInfo(2).ObserveOnMainThread()   //获取个人账户id
                            .Subscribe(ai =>
                            {
                                Debug.Log("获取用户数据成功");
                                rootScene.SyncUnits();
                                PopupManager.HidePopup("yes");  //购买成功以后操作
                                return;
                            }, auth =>
                            {
                                Debug.Log("网络不好，获取用户数据失败，稍后再试");
                            });
                    }, err =>
                    {
                        // If the order stream errors, both buttons are enabled again so another
                        // order can be attempted.
                        btn_29.GetComponent<Button>().enabled = true;
                        btn_69.GetComponent<Button>().enabled = true;
                    }).AddTo(DestroyOnDisable.Create(this.transform));

                    break;
                case TargetPlatform.TMall:
                    {
                    // Same steps as the Mi branch, with channel "TMall" and CreateOrderALiYun as
                    // the native entry point.
                    CacheHelper.CreateOrder(productName, "TMall", AppConfig.targetPlatform.ToString(), (json) =>
                    {
                        var Order_serial = json.ObjectValue["order_serial"].StringValue;//订单号
                        price = json.ObjectValue["price"].IntegerValue;  //订单价格
                        var Order_id = json.ObjectValue["order_id"].IntegerValue;//订单id
                        CommunicationUnityToAndroid.CreateOrderALiYun(ProductStaticData.product_Name, Order_serial, price,
                            ProductStaticData.order_Desc, ProductStaticData.extra_Data, Order_id);

                        btn_29.GetComponent<Button>().enabled = true;
                        btn_69.GetComponent<Button>().enabled = true;

                    }).Subscribe(_ =>
                    {

                            Debug.Log("tavi subscribe : Over");
                            TraceHelper.Buy(productName, price / 100.0);

                            CacheHelper.GetAccountInfo(2).ObserveOnMainThread()   //获取个人账户id
                                    .Subscribe(ai =>
                                    {
                                        Debug.Log("获取用户数据成功");
                                        rootScene.SyncUnits();
                                        PopupManager.HidePopup("yes");  //购买成功以后操作
                                        return;
                                    }, auth =>
                                    {
                                        Debug.Log("网络不好，获取用户数据失败，稍后再试");
                                    });
                        }, err =>
                        {
                            btn_29.GetComponent<Button>().enabled = true;
                            btn_69.GetComponent<Button>().enabled = true;
                        }).AddTo(DestroyOnDisable.Create(this.transform));
                    }

                    break;
                //华为进入方式
                case TargetPlatform.HuaWei:
                    {
                    // Same steps again, with channel "HuaWei" and CreateOrderHW as the native
                    // entry point.
                    CacheHelper.CreateOrder(productName, "HuaWei", AppConfig.targetPlatform.ToString(), (json) =>
                    {
                        price = json.ObjectValue["price"].IntegerValue;  //订单价格
                        var Order_serial = json.ObjectValue["order_serial"].StringValue;//订单号
                        var Order_id = json.ObjectValue["order_id"].IntegerValue;//订单id

                        CommunicationUnityToAndroid.CreateOrderHW(ProductStaticData.product_Name, Order_serial, price,
                            ProductStaticData.order_Desc, ProductStaticData.extra_Data, Order_id);

                        btn_29.GetComponent<Button>().enabled = true;
                        btn_69.GetComponent<Button>().enabled = true;

                        Debug.Log("channel : HuaWei");
                    }).Subscribe(_ =>
                    {

                        Debug.Log("tavi subscribe : Over");
                        TraceHelper.Buy(productName, price / 100.0);

                        CacheHelper.GetAccountInfo(2).ObserveOnMainThread()   //获取个人账户id
                                .Subscribe(ai =>
                                {
                                    Debug.Log("获取用户数据成功");
                                    rootScene.SyncUnits();
                                    PopupManager.HidePopup("yes");  //购买成功以后操作
                                    return;
                                }, auth =>
                                {
                                    Debug.Log("网络不好，获取用户数据失败，稍后再试");
                                });
                    }, err =>
                    {
                        btn_29.GetComponent<Button>().enabled = true;
                        btn_69.GetComponent<Button>().enabled = true;
                    }).AddTo(DestroyOnDisable.Create(this.transform));
                    }
                    break;
            }
        }

    }
}
