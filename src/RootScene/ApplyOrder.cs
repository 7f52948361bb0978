/*
 * Shows two subscription products, each with its own payment QR code, and lets the remote move
 * between them. Each time the component is enabled it asks the backend to create one order per
 * product. Depending on AppConfig.targetPlatform, it then either draws a QR code locally from the
 * returned code_url, or runs a chain of two signed requests for TargetPlatform.Huan that ends in
 * downloading a ready-made QR image. Start only wires visibility and navigation, so both QR images
 * are filled even though only one is shown at a time. When an order stream emits, the account info
 * is fetched again, the scene is resynced and the popup is closed.
 */
using DG.Tweening;
using JsonMapper_1_0;
using LitJson;
using OTTUtils_1_0;
using Polyglot;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UniRx;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using ZXing;
using ZXing.QrCode;
using ZXing.Common;

namespace RootScene
{
    public class ApplyOrder : MonoBehaviour
    {
        public GameObject p1;
        public RawImage qrcodep1;
        public RawImage qrcodep2;
        public RootScene rootScene;
        /// <summary>
        /// Merchant key that BuildOrderHuan places in the query string, which is both sent and
        /// signed.
        /// </summary>
        string appPayKey = "YOUR_APP_PAY_KEY";
        public List<IDisposable> ioblist = new List<IDisposable>();
        /// <summary>
        /// Backend base address; BuildOrderHuan appends pay_order to it to form the notification
        /// address handed to the payment service.
        /// </summary>
        string onlineurl_http = "http://ott-backend.example:800/ott/v1/";
        public GameObject yue1_show;
        public GameObject yue3_show;
        public Button yue1_btn;
        public Button yue3_btn;
        /// <summary>
        /// Holds the full 1024x1024 QR texture from the latest ShowCode call; every call replaces
        /// it, and only a cropped copy is displayed.
        /// </summary>
        public Texture2D encoded;
        /// <summary>
        /// Prefix shared by both product display names built in GetProductInfo.
        /// </summary>
        static public string productname = "乐知AI学习 ";
        /// <summary>
        /// Product description used by the Huan signing step; of its fields, only product_name is
        /// read in this class.
        /// </summary>
        public class OrderInfo
        {
            public string product_name;
            public int amount;
            public string channel_name;
            public string other_info;
            public string app_name;
        };
        /// <summary>
        /// Opens on the one-month product: its panel and QR image are visible and the three-month
        /// ones are hidden, the same state that yue1_btn's click restores.
        /// </summary>
        void Start()
        {
            p1.SetActive(true);
            yue1_show.SetActive(true);
            yue3_show.SetActive(false);
            qrcodep1.gameObject.SetActive(true);
            qrcodep2.gameObject.SetActive(false);


            // Remote navigation is limited to the two product buttons, in this order; Reload
            // follows the edits to _targets, and then SetPos moves focus to the first button.
            RowMajorNavi ra = GetComponent<RowMajorNavi>();
            ra._targets.Clear();
            ra._targets.Add(yue1_btn.transform);
            ra._targets.Add(yue3_btn.transform);
            ra.Reload();
            ra.SetPos(ra._targets[0].transform);

            // The two handlers mirror each other: each shows its own panel and QR image, turns on
            // its own first child and turns off the other button's, so a change to one needs the
            // matching change in the other.
            yue1_btn.onClick.AddListener(() =>
            {
                yue1_show.SetActive(true);
                yue3_show.SetActive(false);
                qrcodep1.gameObject.SetActive(true);
                qrcodep2.gameObject.SetActive(false);
                yue1_btn.transform.GetChild(0).gameObject.SetActive(true);
                yue3_btn.transform.GetChild(0).gameObject.SetActive(false);
            });

            yue3_btn.onClick.AddListener(() =>
            {
                yue1_show.SetActive(false);
                yue3_show.SetActive(true);
                qrcodep1.gameObject.SetActive(false);
                qrcodep2.gameObject.SetActive(true);
                yue1_btn.transform.GetChild(0).gameObject.SetActive(false);
                yue3_btn.transform.GetChild(0).gameObject.SetActive(true);
            });
        }




        /// <summary>
        /// Replaces the navigation targets with the single given button and focuses it, using the
        /// same steps Start uses for two buttons.
        /// </summary>
        private void SetHandGroup(Button btn)
        {
            RowMajorNavi naviBuy = this.GetComponent<RowMajorNavi>();
            naviBuy._targets.Clear();
            naviBuy._targets.Add(btn.transform);
            naviBuy.Reload();
            naviBuy.SetPos(naviBuy._targets[0].transform);
        }

        /// <summary>
        /// Because this runs on every enable, each enable creates two fresh orders, one per
        /// product. The platforms in the second group all go through the "weixin" path with locally
        /// drawn QR codes. WeiLaiTV and any unlisted platform only log and create no order.
        /// </summary>
        void OnEnable()
        {
            switch (AppConfig.targetPlatform)
            {
                case TargetPlatform.Huan:
                    {
                        this.BuildOrderHuan("OTT4_1");
                        this.BuildOrderHuan("OTT4_2");
                    }
                    break;
                case TargetPlatform.HuaWei:
                case TargetPlatform.JiMi:
                case TargetPlatform.Pilo:
                case TargetPlatform.HaiXin:
                case TargetPlatform.ChuangWei:
                case TargetPlatform.ShaFa:
                case TargetPlatform.MengZhuangYuan:
                case TargetPlatform.Lenovo:
                case TargetPlatform.ShengJian:
                    {
                        this.BuildOrderWX("OTT4_1");
                        this.BuildOrderWX("OTT4_2");
                        Debug.LogError("---微信---" );
                    }
                    break;
                case TargetPlatform.WeiLaiTV:
                    Debug.LogError("----WeiLaiTV----");
                    break;
                 default:
                     Debug.LogError("渠道填写错误");
                    break;
            }
        }
        /// <summary>
        /// Creates one backend order for productName and renders the QR code from its code_url into
        /// the matching image. Only OTT4_1 and OTT4_2 do anything; any other name returns without a
        /// request.
        /// </summary>
        private void BuildOrderWX(string productName)
        {
            // Captured by the closures below: the creation callback stores total_price here, and
            // the subscriber reads it later to report the amount.
            long  price = -1;
            Debug.Log("tavi - :" + AppConfig.targetPlatform.ToString());
            if (productName.Equals("OTT4_1"))
            {
                CacheHelper.CreateOrder(productName, "weixin",AppConfig.targetPlatform.ToString(), (json) =>
                {
                    var QRCodes = json.ObjectValue["code_url"].StringValue;
                    price = json.ObjectValue["total_price"].IntegerValue;
                    
                    ShowCode(qrcodep1, QRCodes);
                })
                .Subscribe(_ =>
                {
                    // Reports the purchase using price / 100.0, so a total_price of 2900 is traced
                    // as 29.0.
                    TraceHelper.Buy(productName, price/ 100.0);

                    // Fetches the account info again; only on success are the scene resynced and
                    // the popup closed, while a failure only logs.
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
                }).AddTo(DestroyOnDisable.Create(this.transform));
            }

            // Same flow as the branch above for the three-month product, drawing into qrcodep2
            // instead of qrcodep1.
            if (productName.Equals("OTT4_2"))
            {
                CacheHelper.CreateOrder(productName, "weixin",AppConfig.targetPlatform.ToString(), (json) =>
                {
                    var QRCodes = json.ObjectValue["code_url"].StringValue;
                    price = json.ObjectValue["total_price"].IntegerValue;
                    ShowCode(qrcodep2, QRCodes);
                })
                .Subscribe(_ =>
                {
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
                }).AddTo(DestroyOnDisable.Create(this.transform));
            }
        }
        /// <summary>
        /// Rebuilds the lookup on every call. An unknown productName throws KeyNotFoundException
        /// from the indexer, and chanel is copied into channel_name unchanged.
        /// </summary>
        public OrderInfo GetProductInfo(string productName ,string chanel)
        {
            Dictionary<string, OrderInfo> productKeyValuePairs = new Dictionary<string, OrderInfo>();
            productKeyValuePairs.Add("OTT4_1", new OrderInfo() { product_name = productname + "29元/一月", amount = 1, channel_name = chanel, other_info = "", app_name = "OTT4" });
            productKeyValuePairs.Add("OTT4_2", new OrderInfo() { product_name = productname + "69元/三月", amount = 1, channel_name = chanel, other_info = "", app_name = "OTT4" });


            return productKeyValuePairs[productName];
        }
        /// <summary>
        /// Two-stage handshake for TargetPlatform.Huan. The backend order serial and price go into
        /// a signed init request to the payment service. The orderNo it returns goes into a second
        /// signed request, whose payUserInfo is the address of a QR image that is downloaded into
        /// this product's image.
        /// </summary>
        public void BuildOrderHuan(string product_name)
        {
            OrderInfo oi = new OrderInfo();
            oi = GetProductInfo(product_name, "Huan");
            long price = 0;

            CacheHelper.CreateOrder(product_name, "no_weixin",AppConfig.targetPlatform.ToString(), (json) =>
            {
                // order_serial and price come from the backend order response and become
                // appSerialNo and productPrice in the signed string.
                string OrderSerial = json.ObjectValue["order_serial"].StringValue;  //后台创建的订单号
                int productCount = 1;//购买数量
                long productPrice = json.ObjectValue["price"].IntegerValue;
                string orderType= "rmb";
                string validateType = "HUAN330";
                // Account info must already be loaded into CacheHelper.s_account_info when this
                // callback runs.
                int accountID = CacheHelper.s_account_info.account_id;
                string termUnitParam = "tv";
                // 14-digit local timestamp that appears in both the signed string and the sent
                // string.
                string date = DateTime.Now.ToString("yyyyMMddHHmmss");
                string noticeType = "http";  //通信协议类型
                string signType = "sort_md5";
                // Body form: the same fields in the same order as signstrURL, but with productName
                // and noticeUrl URL-escaped so they can travel as form values.
                string signstrURLU = $"appSerialNo={OrderSerial}&validateType={validateType}&accountID={accountID}&termUnitParam={termUnitParam}&appPayKey={appPayKey}&productName={UnityWebRequest.EscapeURL(oi.product_name)}&productCount="
               +$"{productCount}&productPrice={productPrice}&orderType={orderType}&date={date}&noticeUrl={UnityWebRequest.EscapeURL(onlineurl_http + "pay_order")}&noticeType={noticeType}&signType={signType}";

                // Signature form: the same fields with raw values. The sign is computed over this
                // unescaped text, not over the body that is actually sent.
                string signstrURL = $"appSerialNo={OrderSerial}&validateType={validateType}&accountID={accountID}&termUnitParam={termUnitParam}&appPayKey={appPayKey}&productName={oi.product_name}&productCount="
                +$"{productCount}&productPrice={productPrice}&orderType={orderType}&date={date}&noticeUrl={onlineurl_http+ "pay_order"}&noticeType={noticeType}&signType={signType}";

            
                string signKey = "YOUR_SIGN_KEY";
                // The key is hashed first, and its 32-character hex digest is what gets appended
                // before signing, here and again for the second request.
                signKey = md5nSign(signKey);  //秘钥
  
                string url = "http://payment.huan.tv/huanTVPay/sdkPayAction_initSDKPay.action";
                // sign = md5(signstrURL + md5(signKey)), written as lowercase hex.
                string sign = md5nSign(signstrURL + signKey);



                Debug.Log("Tavi FD--------- " + signstrURLU);
                Debug.Log("Tavi FDS--------- " + signstrURL);

                // The body sent is the escaped string with &sign= and the signature appended.
                byte[] bytes = Encoding.UTF8.GetBytes(signstrURLU + "&sign=" + sign);

                // Last keeps only the final event of the response stream, which is then treated as
                // ResponseData.
                NetworkHelper.GetResponse(NetworkHelper.CreateRequest(url, "POST"), bytes, null, true)
                    .Last()
                    .Select(data => {     // data 是 NetworkHelper.ResponseEvent
                        return data as NetworkHelper.ResponseData;
                    })
                    .SelectMany(data =>
                    {
                        if (data.status_code == 200)
                        {
                            Debug.Log(" Tavi---    进入第一层");
                            XmlDocument xx = new XmlDocument();
                            // With XmlResolver set to null, external DTDs or entities referenced
                            // in the response are not fetched.
                            xx.XmlResolver = null;
                            XmlNode xxNode;
                            xx.LoadXml(Encoding.UTF8.GetString(data.data));
                            // The first response has to contain /response/data/orderNo; its text
                            // is the payment service's order number, which the next request uses.
                            xxNode = xx.SelectSingleNode("/response/data/orderNo");
                            var orderNo = xxNode.InnerText;

                            Debug.Log("Tavi orderNo+ : " + orderNo);
                            // The second request signs orderNo plus fixed payChannel and
                            // payOrderType values with the same hashed key. Here the body and the
                            // signed text are the same string.
                            string postData = $"orderNo={orderNo}&payChannel=22&payOrderType=03";
                            string sign2 = md5nSign(postData + signKey);
                            string url2 = "http://payment.huan.tv/huanTVPay/sdkPayAction_initPayChannel.action";


                            Debug.Log("Tavi ----- initpc_fd   " + postData);
                            byte[] bytes2 = Encoding.UTF8.GetBytes(postData + "&sign=" + sign2);

                            // Returned so that SelectMany continues with this second request; the
                            // string it produces is discarded.
                            return NetworkHelper.GetResponse(NetworkHelper.CreateRequest(url2, "POST"), bytes2, null, true)
                                .Last()
                                .Select(data2 => {     // data2 是 NetworkHelper.ResponseEvent
                                    return data2 as NetworkHelper.ResponseData;
                                }).Select(data2 =>
                                {
                                    if (data2.status_code == 200)
                                    {
                                        Debug.Log(" Tavi---    进入第二层");
                                        // Reuses the same XmlDocument; LoadXml replaces the
                                        // content of the first response.
                                        xx.LoadXml(Encoding.UTF8.GetString(data2.data));
                                        xxNode = xx.SelectSingleNode("/response/data/payUserInfo");
                                        Debug.Log("Tavi xxNode+ : " + xxNode.InnerText);

                                        // The product name decides both the Android purchase
                                        // report and which image receives the download; any name
                                        // other than OTT4_1 goes to qrcodep2.
                                        if (product_name == "OTT4_1")
                                        {
                                            CommunicationUnityToAndroid.Buy("OTT4_1", 1, double.Parse(productPrice.ToString()));

                                            // payUserInfo arrives URL-escaped and is unescaped to
                                            // get the image address; the download runs as a
                                            // coroutine on this component.
                                            StartCoroutine(DownLoadImage(UnityWebRequest.UnEscapeURL(xxNode.InnerText), qrcodep1));
                                        }
                                        else
                                        {
                                            CommunicationUnityToAndroid.Buy("OTT4_2", 1, double.Parse(productPrice.ToString()));


                                            StartCoroutine(DownLoadImage(UnityWebRequest.UnEscapeURL(xxNode.InnerText), qrcodep2));
                                        }
                                        Debug.Log("Tavi --- URL " + UnityWebRequest.UnEscapeURL(xxNode.InnerText));
                                    }

                                    // A second response that is not 200 only yields this empty
                                    // string, and no image is loaded.
                                    return "";
                                });
                        }

                        // Reached only when the first response is not 200, which turns the chain
                        // into an error.
                        throw new Exception("网络或者参数异常");
                    }).Subscribe();
            }).Subscribe(_ =>
            {
                TraceHelper.Buy(product_name, price / 100.0);

                // As in BuildOrderWX, fetches the account info again and, on success, resyncs the
                // scene and closes the popup.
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
            }).AddTo(DestroyOnDisable.Create(this.transform));

        }



        /// <summary>
        /// Coroutine that loads url as a texture into te. On a network or HTTP error it only logs,
        /// so te keeps its current texture. The request is disposed in both cases.
        /// </summary>
        IEnumerator DownLoadImage(string url, RawImage te)
        {

            var request = UnityWebRequestTexture.GetTexture(url);    //图片下载通过请求的形式
            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log(request.error);
            }
            else
            {
                te.texture = ((DownloadHandlerTexture)request.downloadHandler).texture;


            }
            request.Dispose();
        }



        //md5签名
        private string md5nSign(string aValue)
        {
            // Returns the MD5 of the UTF-8 bytes as 32 lowercase hex characters, two per byte
            // through x2; an empty input still yields a full 32-character digest.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(aValue);
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] s = md5.ComputeHash(data);
            string str = null;
            for (int i = 0; i < s.Length; i++)
            {
                str += s[i].ToString("x2");
            }
            return str;
        }
        /// <summary>
        /// Encodes the text as a QR code with ZXing and returns a pixel array sized to fill a width
        /// by height texture.
        /// </summary>
        private static Color32[] Encode(string textForEncoding, int width, int height)
        {
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                //Width 二维码的宽度
                //Height 二维码的高度
                Options = new QrCodeEncodingOptions
                {
                    Height = height,
                    Width = width,
                }
            };

            return writer.Write(textForEncoding);
        }


        /// <summary>
        /// Draws QRCodes into a 1024x1024 texture, then keeps only the middle to cut away the white
        /// margin. A null string leaves rawImg unchanged.
        /// </summary>
        public void ShowCode(RawImage rawImg, string QRCodes)
        {
            encoded = new Texture2D(1024, 1024);

            var textForEncoding = QRCodes;
            if (textForEncoding != null)
            {

                var color32 = Encode(textForEncoding, encoded.width, encoded.height);
                encoded.SetPixels32(color32);
                encoded.Apply();
                //截取图片中央部分，去除二维码白边
                Texture2D anTex;
                // A crop of 100 on every side leaves 1024 - 2*100 = 824, so the displayed texture
                // is the 824x824 block starting at (100,100).
                int Crop = 100;
                anTex = new Texture2D(1024 - Crop * 2, 1024 - Crop * 2);
                anTex.SetPixels(encoded.GetPixels(Crop, Crop, 1024 - Crop * 2, 1024 - Crop * 2));
                anTex.Apply();

                rawImg.texture = anTex;
            }
        }
    }
}
