/*
 * Models a user info reply in which the outer object holds only data. Data carries the status Code
 * with an Account, which holds login and membership numbers, and a Profile, which holds display
 * name, avatars, signature, location codes, login record and status flags. Times and dates are raw
 * long numbers, and the loosely shaped parts are typed object. No conversion or checks happen
 * here: every value is stored exactly as it is set.
 */
using System;

namespace NordaTix
{
    public class wy_UserInfo
    {
        /// <summary>
        /// data is null on a new object, so reading data.Account or data.Code needs a null check
        /// first.
        /// </summary>
        public Data data { get; set; }

        public class Data
        {
            /// <summary>
            /// The status code sits inside Data rather than at the top level, unlike the other
            /// reply models here.
            /// </summary>
            public int Code { get; set; }

            public Account  Account { get; set; }
            public Profile Profile { get; set; }

        }

        public class Account
        {
            public long Id { get; set; }

            public string UserName { get; set; }

            public int Type { get; set; }


            public int Status { get; set; }

            public int WhitelistAuthority { get; set; }
            /// <summary>
            /// CreateTime is a raw long; nothing here turns it into a DateTime.
            /// </summary>
            public long CreateTime { get; set; }
            public int TokenVersion { get; set; }

            public int Ban { get; set; }
            public int BaoyueVersion { get; set; }

            public int DonateVersion { get; set; }

            public int VipType { get; set; }

            public bool AnonimousUser { get; set; }

            public bool  PaidFee { get; set; }
        }

        public class Profile

        {

            public long UserId { get; set; }
            public int UserType { get; set; }
            public string Nickname { get; set; }

            public long AvatarImgId { get; set; }

            public string AvatarUrl { get; set; }

            public long BackgroundImgId { get; set; }


            public string BackgroundUrl { get; set; }


            public string Signature { get; set; }
            public long CreateTime { get; set; }


            public string UserName { get; set; }

            public int AccountType { get; set; }

            public string ShortUserName { get; set; }

            /// <summary>
            /// Birthday is a long, not a date type, so any number, including a negative one, is
            /// stored as given.
            /// </summary>
            public long Birthday { get; set; }

            public int Authority { get; set; }

            public int Gender { get; set; }

            public int AccountStatus { get; set; }

            public int Province { get; set; }


            public int City { get; set; }





            public int AuthStatus { get; set; }

            public string Description { get; set; }


            public string DetailDescription { get; set; }

            public bool DefaultAvatar { get; set; }



            /// <summary>
            /// ExpertTags, Experts and AvatarDetail are typed object, so they accept any value
            /// without a fixed shape and must be cast before their contents can be read.
            /// </summary>
            public object ExpertTags { get; set; }


            public object Experts { get; set; }




            public int DjStatus { get; set; }




            public int LocationStatus { get; set; }




            public int VipType { get; set; }


            public bool  Followed { get; set; }

            public bool Mutual { get; set; }


            public bool Authenticated { get; set; }


            public  long LastLoginTime { get; set; }


            /// <summary>
            /// The IP is held as plain text, not as a parsed address.
            /// </summary>
            public string LastLoginIP { get; set; }




            public string RemarkName { get; set; }




            /// <summary>
            /// ViptypeVersion is a long while the Account version fields are int, so only this one
            /// holds values beyond the int range.
            /// </summary>
            public long ViptypeVersion { get; set; }




            public int AuthenticationTypes { get; set; }




            public object AvatarDetail { get; set; }



            public bool Anchor { get; set; }




        }
    }
}
