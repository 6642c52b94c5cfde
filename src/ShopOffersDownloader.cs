/*
 * Downloads a tab-separated offers table once the session, the player profile and the content are
 * ready, and turns each row into a ShopOffer. It keeps only the offers that are running now and
 * that match the player and the shop content. Start launches a country lookup and the table
 * download side by side. LoadContent parses the table and filters it through GetValidOffers; when
 * any offer remains, it writes the list into the profile and sends it to the server. The single
 * persistent instance exposes validOffers and offersAvailable, which ShopOffersManager reads when
 * its panel is enabled. Titles and image links are chosen by language, with English as the
 * fallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using UnityEngine;

using ServiceMessages;

using Common;

using Lanes;
using Lanes.MiniJSON;
/// <summary>
/// One parsed row of the offers table. GetValidOffers treats an empty ranks, uids or countries list
/// as no restriction on that field.
/// </summary>
public class ShopOffer
{
    public string offer_id;
    /// <summary>
    /// Parsed with the invariant culture; IsAvailable treats both start_date and end_date as inside
    /// the offer window.
    /// </summary>
    public DateTime start_date;
    public DateTime end_date;
    public string product_id;
    public string hero;
    public string title;
    public string image_url;
    public List<string> ranks;
    public List<string> uids;
    public List<string> shop_config;
    public List<string> countries;

    public ShopOffer()
    {

    }
}

public class ShopOffersDownloader : MonoBehaviour {
	private const string filename = "offers.txt";
	/// <summary>
	/// Column positions in each row. The localized title and image columns follow the shared
	/// columns, and the image columns list the languages in a different order from the title
	/// columns.
	/// </summary>
	private enum Offers {
		offer_id = 0,
		start_date = 1,
		end_date = 2,
		product_id = 3,
		hero = 4,
		title_en = 5,
		image_url_en = 6,

		rank = 7,
		uid = 8,
		shop_config = 9,
		countries = 10,

		title_es = 11,
		title_pt = 12,
		title_fr = 13,
		title_it = 14,
		title_de = 15,
		title_ru = 16,

		image_url_es = 17,
		image_url_pt = 18,
		image_url_fr = 19,
		image_url_ru = 20,
		image_url_it = 21,
		image_url_de = 22,

	}

	/// <summary>
	/// Keyed by offer_id, so a repeated id makes Add throw, which stops parsing at that row.
	/// </summary>
	private Dictionary<string, ShopOffer> offers = new Dictionary<string, ShopOffer>();
	public List<ShopOffer> validOffers;
	/// <summary>
	/// Set only after every row has parsed; Start skips the download when this is already true.
	/// </summary>
	public bool offersDownloaded = false;
	/// <summary>
	/// True when GetValidOffers leaves at least one offer.
	/// </summary>
	public bool offersAvailable = false;

	private string country;

	public static ShopOffersDownloader Instance {get; private set;}

    /// <summary>
    /// Keeps the first instance alive across scene loads; any later copy destroys its own
    /// GameObject.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
            return;
        }
        Destroy(this.gameObject);
    }

    private IEnumerator Start()
    {
        // wait for profile, not just ClientSession, so you can directly query for profile data to update the offers
        while (!ClientSession.IsConnected || PlayerProfile.Instance.data == null || !Content.Downloaded)
            yield return null;

        // Profile flag is the first country value. GetCodeByLocation overwrites it whenever its
        // response names a country, and filtering uses whichever value is set at that moment.
        country = PlayerProfile.Instance.data.pub.flag.ToLower();

        // Not awaited, so the download below starts in the same frame.
        StartCoroutine(GetCodeByLocation());

        if (!offersDownloaded) {
            var url = Content.Globals.GetString("SHOP_OFFERS_CONTENT", "https://s3-us-west-2.amazonaws.com/dorrinia.lanes.shopoffers/");
            StartCoroutine(LoadContent(url + filename));
        }
	}

    private IEnumerator LoadContent(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        var content = www.text;

        // The response text goes straight to the TSV parser, and ParseShopOffers expects a sheet
        // under the key "Offers".
        ParseDict(TSV.Parse(content));

		// Filtering still runs when parsing failed, and then works only on the rows added before
		// the error.
		GetValidOffers();
		if(offersAvailable) {
			UpdateOffersInProfile();
		}
    }

    private void ParseDict(Dictionary<string, object> dict)
    {
        // Each parser runs in its own try block, so a failing parser logs its method name and
        // message without stopping the others.
        Action<Dictionary<string, object>>[] parsers = { ParseShopOffers };
 		foreach (Action<Dictionary<string, object>> parser in parsers)
        {
            try
            {
                parser(dict);
            }
            catch (Exception e)
            {
                Common.Logger.LogError("Error parsing content " + parser.Method.Name + "\n" + e.Message);
            }
        }
 	}

    private void ParseShopOffers(Dictionary<string, object> dict)
    {
		// The language is read once per parse and picks which title and image columns fill every
		// offer.
		string lang = InGame.Utils.LocUtils.GetLanguage();
        List<object> file = (List<object>)dict["Offers"];
        // A row that is too short or has an unparsable date throws here and aborts the remaining
        // rows; ParseDict catches the exception.
        foreach (List<object> row in file)
        {
            ShopOffer offer = new ShopOffer();
            offer.offer_id = row[(int)Offers.offer_id].ToString();
            offer.start_date = DateTime.Parse(row[(int)Offers.start_date].ToString(), CultureInfo.InvariantCulture);
            offer.end_date = DateTime.Parse(row[(int)Offers.end_date].ToString(), CultureInfo.InvariantCulture);
            offer.product_id = row[(int)Offers.product_id].ToString();
            offer.hero = row[(int)Offers.hero].ToString();
            offer.image_url = GetImageUrl(lang, row);
            offer.title = GetTitle(lang, row);
            offer.ranks = Parameter.Split(row[(int)Offers.rank].ToString());
            offer.uids = Parameter.Split(row[(int)Offers.uid].ToString());
            offer.shop_config = Parameter.Split(row[(int)Offers.shop_config].ToString());
            offer.countries = Parameter.Split(row[(int)Offers.countries].ToString());
            offers.Add(offer.offer_id, offer);
        }
        offersDownloaded = true;
    }

	/// <summary>
	/// Returns defaultValue for empty text or text that is not an integer: "12" gives 12, while "x"
	/// gives 0 by default.
	/// </summary>
	private int ParseInt(object obj, int defaultValue = 0)
	{
		string value = obj.ToString();
		if (string.IsNullOrEmpty(value))
		{
			return defaultValue;
		}
		int outValue;
		if (int.TryParse(value, out outValue))
		{
			return outValue;
		}
		return defaultValue;
	}

	/// <summary>
	/// Both bounds are inclusive, so an offer whose start_date equals the server time counts as
	/// available.
	/// </summary>
	private bool IsAvailable(ShopOffer offer) {
		if(CurrentServerTime.Instance.now() < offer.start_date) {
			return false;
		} else if(CurrentServerTime.Instance.now() > offer.end_date) {
			return false;
		}
		return true;
	}

	private void GetValidOffers() {
		validOffers = offers.Values.Where(f => IsAvailable(f)).ToList();
		// The loop runs over this copy so that removing entries from validOffers does not disturb
		// the enumeration.
		List<ShopOffer> offersToRemove = new List<ShopOffer>(validOffers);
		PlayerProfileData profile = PlayerProfile.Instance.data;

		//remove the ones that shouldnt appear due to flags
		foreach(ShopOffer o in offersToRemove) {
            // The checks run in order and the first one that fails removes the offer: country,
            // then rank, then user code, then product in shop content, then bundle and hero
            // consistency.
            if (o.countries.Count != 0 && !o.countries.Contains(country)) {
                validOffers.Remove(o);
            } else if (o.ranks.Count != 0 && !o.ranks.Contains(profile.pub.rank.ToString())) {
                validOffers.Remove(o);
            } else if (o.uids.Count != 0 && !o.uids.Contains(profile.pub.usercode)) {
                validOffers.Remove(o);
            } else if (!Content.Parser.shopOffers.Keys.Contains(o.product_id)) {
                validOffers.Remove(o);
                Debug.LogWarning("Error in Offers.txt: " + o.product_id + " doesnt exist in ShopOffers metacontent!");
			} else {
                var bundle = Content.Parser.shopOffers[o.product_id].bundle;
                if (bundle == null)
                {
                    validOffers.Remove(o);
                    Debug.LogWarning("Error in ShopOffer Metacontent: Offer id:" + Content.Parser.shopOffers[o.product_id].product_id + " contains a non-existent bundle!");
                }
                else if (string.IsNullOrEmpty(o.hero))
                {
                    // With no hero named, the bundle must grant neither unlocks nor tokens.
                    if (bundle.bundleUnlocks.Count != 0 || bundle.tokens.Count != 0)
                    {
                        validOffers.Remove(o);
                        Debug.LogWarning("Error in Offer.txt:" + o.product_id + " doesnt contain Hero parameter, but " + bundle.id + " needs hero!");
                    }
                }
                else if (bundle.bundleUnlocks.Count == 0 && bundle.tokens.Count == 0)
                {
                    validOffers.Remove(o);
                    Debug.LogWarning("Error in Offer.txt:" + o.product_id + " contains Hero parameter, but " + bundle.id + " doesnt accept hero!");
                }
                else
                {
                    // A hero at level 0 needs a bundle with unlocks, and a hero above level 0
                    // needs a bundle with tokens.
                    var unit = Model.Unit.FindUnit(o.hero, PlayerProfile.Instance.data, false);
                    if (unit == null)
                    {
                        validOffers.Remove(o);
                        Debug.LogWarning("Error in Offer.txt:" + o.product_id + " contains Hero parameter, but " + o.hero + " doesnt exist!");
                    }
                    else if (unit.level == 0 && bundle.bundleUnlocks.Count == 0)
                    {
                        validOffers.Remove(o);
                        Debug.LogWarning("Error in Offer.txt:" + o.product_id + " contains Hero to be unlocked, but " + bundle.id + " doesnt unlock hero!");
                    }
                    else if (unit.level > 0 && bundle.tokens.Count == 0)
                    {
                        validOffers.Remove(o);
                        Debug.LogWarning("Error in Offer.txt:" + o.product_id + " contains tokens for Hero, but " + bundle.id + " doesnt contains tokens!");

                    }
                }
            }
		}

		offersAvailable = validOffers.Count != 0;
		offersToRemove = null;
	}

	/// <summary>
	/// Copies the filtered offers into the local profile, marking each as bought or not. It then
	/// sends the same list to the server as an UpdateOffers message.
	/// </summary>
	private void UpdateOffersInProfile() {
		ShopOffersList list = new ShopOffersList();
		foreach(ShopOffer offer in validOffers) {
			ServiceMessages.ShopOffers o = new ServiceMessages.ShopOffers();
			o.offer_id = offer.offer_id;
			o.product_id = offer.product_id;
			o.hero = offer.hero;
			o.bought = Model.ShopOffers.IsBought(PlayerProfile.Instance.data, offer.offer_id);

			list.offer.Add(o);
		}

		Model.ShopOffers.UpdateOffers(PlayerProfile.Instance.data, list);

		var msg = Message.Create("UpdateOffers");
		list.Serialize(msg);
		ClientSession.instance.Send(msg);
	}

	/// <summary>
	/// An unrecognised language or an empty localized cell falls back to the English column; for
	/// example, lang "fr" with a blank French cell returns the English image.
	/// </summary>
	private string GetImageUrl(string lang, List<object> row) {
		string image = row[(int)Offers.image_url_en].ToString();
		switch (lang)
		{
			case "es":
				image = row[(int)Offers.image_url_es].ToString();
				break;
			case "pt":
				image = row[(int)Offers.image_url_pt].ToString();
				break;
			case "fr":
				image = row[(int)Offers.image_url_fr].ToString();
				break;
            case "ru":
				image = row[(int)Offers.image_url_ru].ToString();
				break;
			case "it":
				image = row[(int)Offers.image_url_it].ToString();
				break;
			case "de":
				image = row[(int)Offers.image_url_de].ToString();
				break;
		}
		return (!string.IsNullOrEmpty(image) ? image : row[(int)Offers.image_url_en].ToString());
	}

	/// <summary>
	/// Uses the same fallback as GetImageUrl, reading the title columns instead.
	/// </summary>
	private string GetTitle(string lang, List<object> row) {
		string title = row[(int)Offers.title_en].ToString();
		switch (lang)
		{
		case "es":
			title = row[(int)Offers.title_es].ToString();
			break;
		case "pt":
			title = row[(int)Offers.title_pt].ToString();
			break;
		case "fr":
			title = row[(int)Offers.title_fr].ToString();
			break;
        case "ru":
			title = row[(int)Offers.title_ru].ToString();
			break;
        case "it":
			title = row[(int)Offers.title_it].ToString();
			break;
        case "de":
			title = row[(int)Offers.title_de].ToString();
			break;
		}
		return (!string.IsNullOrEmpty(title) ? title : row[(int)Offers.title_en].ToString());
	}

    private IEnumerator GetCodeByLocation()
    {
		WWW www = new WWW(Content.Globals.GetString("GEOIP_CONTENT", "http://geoip.nekudo.com/api"));
		yield return www;
		Dictionary<string, object> dict = Json.Deserialize(www.text) as Dictionary<string, object>;
		// A failed lookup, or one that names no country, keeps the profile's flag.
		if (dict == null || !dict.ContainsKey("country")) yield break;
		Dictionary<string, object> country = dict["country"] as Dictionary<string, object>;
		// Lower-cased to match the lower-cased profile flag that it replaces.
		this.country = country["code"].ToString().ToLower();
	}
}
