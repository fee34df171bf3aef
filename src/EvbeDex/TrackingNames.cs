/*
 * Holds the fixed string keys for analytics tracking: event names, parameter names and one user
 * property name, grouped by the prefix of each constant. Every value is lowercase with underscores
 * between words, and nothing here is computed or changed at run time. Referring to a constant
 * rather than typing the literal keeps each key's spelling in a single place.
 */
namespace EvbeDex
{
    /// <summary>
    /// Being static with only const members, it needs no instance or setup. Const values are copied
    /// into the code that uses them at compile time, so a changed value reaches another assembly
    /// only once that assembly is rebuilt.
    /// </summary>
    public static class TrackingNames
    {

        /// <summary>
        /// Event names, in alphabetical order by constant name. Each value is the name after the
        /// prefix, split into lowercase words joined by underscores; for example,
        /// eventAddPaymentInfo gives add_payment_info.
        /// </summary>
        public const string eventAddPaymentInfo = "add_payment_info";
        public const string eventAddToCart = "add_to_cart";
        public const string eventAddToWishlist = "add_to_wishlist";
        public const string eventAppOpen = "app_open";
        public const string eventBeginCheckout = "begin_checkout";
        public const string eventCampaignDetails = "campaign_details";
        public const string eventCheckoutProgress = "checkout_progress";
        public const string eventEarnVirtualCurrency = "earn_virtual_currency";
        public const string eventEcommercePurchase = "ecommerce_purchase";
        public const string eventGenerateLead = "generate_lead";
        public const string eventJoinGroup = "join_group";
        public const string eventLevelUp = "level_up";
        public const string eventLogin = "login";
        public const string eventPostScore = "post_score";
        public const string eventPresentOffer = "present_offer";
        public const string eventPurchaseRefund = "purchase_refund";
        public const string eventRemoveFromCart = "remove_from_cart";
        public const string eventSearch = "search";
        public const string eventSelectContent = "select_content";
        public const string eventSetCheckoutOption = "set_checkout_option";
        public const string eventShare = "share";
        public const string eventSignUp = "sign_up";
        public const string eventSpendVirtualCurrency = "spend_virtual_currency";
        public const string eventTutorialBegin = "tutorial_begin";
        public const string eventTutorialComplete = "tutorial_complete";
        public const string eventUnlockAchievement = "unlock_achievement";
        public const string eventViewItem = "view_item";
        public const string eventViewItemList = "view_item_list";
        public const string eventViewSearchResults = "view_search_results";


        /// <summary>
        /// Parameter names, also alphabetical by constant name ignoring case, and mostly built by
        /// the same rule, such as parameterItemLocationId giving item_location_id.
        /// </summary>
        public const string parameterAchievementId = "achievement_id";
        /// <summary>
        /// Breaks the naming rule: the value is a short key that cannot be derived from the
        /// constant name, so it must be matched exactly as written.
        /// </summary>
        public const string parameterAdNetworkClickID = "aclid";
        public const string parameterAffiliation = "affiliation";
        public const string parameterCampaign = "campaign";
        public const string parameterCharacter = "character";
        public const string parameterCheckoutOption = "checkout_option";
        public const string parameterCheckoutStep = "checkout_step";
        public const string parameterContent = "content";
        public const string parameterContentType = "content_type";
        public const string parameterCoupon = "coupon";
        /// <summary>
        /// Here the suffix is just lowercased, with no underscore before the digit.
        /// </summary>
        public const string parameterCP1 = "cp1";
        public const string parameterCreativeName = "creative_name";
        public const string parameterCreativeSlot = "creative_slot";
        public const string parameterCurrency = "currency";
        public const string parameterDestination = "destination";
        public const string parameterEndDate = "end_date";
        public const string parameterFlightNumber = "flight_number";
        public const string parameterGroupId = "group_id";
        public const string parameterItemBrand = "item_brand";
        public const string parameterItemCategory = "item_category";
        public const string parameterItemId = "item_id";
        public const string parameterItemList = "item_list";
        public const string parameterItemLocationId = "item_location_id";
        public const string parameterItemName = "item_name";
        public const string parameterItemVariant = "item_variant";
        public const string parameterLevel = "level";
        public const string parameterLocation = "location";
        public const string parameterMedium = "medium";
        public const string parameterNumberOfNights = "number_of_nights";
        public const string parameterNumberOfPassengers = "number_of_passengers";
        public const string parameterNumberOfRooms = "number_of_rooms";
        public const string parameterOrigin = "origin";
        public const string parameterPrice = "price";
        public const string parameterQuantity = "quantity";
        public const string parameterScore = "score";
        public const string parameterSearchTerm = "search_term";
        public const string parameterShipping = "shipping";
        /// <summary>
        /// Holds the same string as userPropertySignUpMethod, so comparing a received key by value
        /// cannot tell which of the two constants it came from.
        /// </summary>
        public const string parameterSignUpMethod = "sign_up_method";
        public const string parameterSource = "source";
        public const string parameterStartDate = "start_date";
        public const string parameterTax = "tax";
        public const string parameterTerm = "term";
        public const string parameterTransactionId = "transaction_id";
        public const string parameterTravelClass = "travel_class";
        public const string parameterValue = "value";
        public const string parameterVirtualCurrencyName = "virtual_currency_name";

        /// <summary>
        /// The only user property key in the class. It is kept apart from parameterSignUpMethod
        /// although both equal sign_up_method, so either one can change without affecting the
        /// other.
        /// </summary>
        public const string userPropertySignUpMethod = "sign_up_method";
    }
}
