/*
 * Holds fixed Guid values grouped into nested static classes, so code elsewhere in the assembly
 * can refer to specific roles and Dc records by name instead of by literal. The values are static
 * readonly fields rather than constants, because C# does not allow Guid as a const type. Every
 * nested class and field is internal, so only this assembly sees them, even though the outer class
 * is public. The Dc group nests MES, and MES nests eight PMES classes. Each PMES class is a
 * sibling of the MES field with the matching name.
 */
using System;

namespace SYVIRO.Guids
{
    public static class GuideHelper
    {
        #region Roles

        /// <summary>
        /// Three role identifiers. Code that checks roles by id compares against these values, so a
        /// field's value must not be changed or shared between two roles.
        /// </summary>
        internal static class Roles
        {
            internal static readonly Guid Admin = new Guid("D1A69991-21E0-420C-ABF3-3C84BECFF5DF");
            internal static readonly Guid Calculator = new Guid("0BC1DA6F-A271-4393-BB71-6319773CE77B");
            internal static readonly Guid Estimator = new Guid("FD6886D2-5A3E-4125-943A-FC76E4B26FE1");
        }

        #endregion

        #region ДЦ

        /// <summary>
        /// Guid parses both the braced form used here and the unbraced form used under Roles into
        /// the same value. The formatting difference does not matter when comparing.
        /// </summary>
        internal static class Dc
        {
            /// <summary>
            /// The one Dc value declared directly on Dc rather than inside MES.
            /// </summary>
            internal static readonly Guid IA = new Guid("{5D311666-BAEE-4BE4-B272-EED49E857548}");

            /// <summary>
            /// Eight fields, each with a PMES class of matching name below it. A name can repeat at
            /// a different depth: South exists both here and inside PMESWestSiberia, and
            /// WestSiberia exists both here and inside PMESSiberia. References therefore need the
            /// full nested path to say which one is meant.
            /// </summary>
            internal static class MES
            {
                internal static readonly Guid Center = new Guid("{BC4F1767-9F9B-42C7-9FE9-464935884E32}");
                internal static readonly Guid NorthWest = new Guid("{C6C34F73-5271-4C82-9737-B6F278590611}");
                internal static readonly Guid Volga = new Guid("{83BEF9A6-7642-47C9-9DCB-40AEB9475FDD}");
                internal static readonly Guid South = new Guid("{695F1185-D863-4BE0-BD7F-AD0167D7BFD7}");
                internal static readonly Guid Ural = new Guid("{F859BF60-58C4-4CB9-963E-18C0EC2AE1AD}");
                internal static readonly Guid WestSiberia = new Guid("{99B2EC19-3516-4951-8DB8-3FE86A373DF7}");
                internal static readonly Guid Siberia = new Guid("{F935FC54-8C81-4BC3-9305-5406D598231F}");
                internal static readonly Guid East = new Guid("{047DD8E5-4FB3-47ED-850B-6EB5473DC324}");

                /// <summary>
                /// Eight entries. Their values repeat the digits of MES.Center except at the end,
                /// so a new entry must still be checked for a clash with MES.Center and with the
                /// others here.
                /// </summary>
                internal static class PMESCenter
                {
                    internal static readonly Guid Valdaisk = new Guid("{BC4F1767-9F9B-42C7-9FE9-464935884E33}");
                    internal static readonly Guid UpDon = new Guid("{BC4F1767-9F9B-42C7-9FE9-464935884E34}");
                    internal static readonly Guid VolgaDon = new Guid("{BC4F1767-9F9B-42C7-9FE9-464935884E35}");
                    internal static readonly Guid Vologod = new Guid("{BC4F1767-9F9B-42C7-9FE9-464935884E36}");
                    internal static readonly Guid Moscow = new Guid("{BC4F1767-9F9B-42C7-9FE9-464935884E37}");
                    internal static readonly Guid Priokskoe = new Guid("{BC4F1767-9F9B-42C7-9FE9-464935884E38}");
                    internal static readonly Guid BalckSea = new Guid("{BC4F1767-9F9B-42C7-9FE9-464935884E39}");
                    internal static readonly Guid SPBWhiteRast = new Guid("{BC4F1767-9F9B-42C7-9FE9-464935884E40}");
                }

                /// <summary>
                /// Four entries that share most of their digits with MES.NorthWest.
                /// </summary>
                internal static class PMESNorthWest
                {
                    internal static readonly Guid Karelskoe = new Guid("{C6C34F73-5271-4C82-9737-B6F278590612}");
                    internal static readonly Guid Leningrad = new Guid("{C6C34F73-5271-4C82-9737-B6F278590613}");
                    internal static readonly Guid Novgorod = new Guid("{C6C34F73-5271-4C82-9737-B6F278590614}");
                    internal static readonly Guid North = new Guid("{C6C34F73-5271-4C82-9737-B6F278590615}");
                }
                /// <summary>
                /// Four entries. Unlike the neighbouring groups, the varying digits sit in the
                /// middle of the last block rather than at its end.
                /// </summary>
                internal static class PMESVolga
                {
                    internal static readonly Guid DownVogsk = new Guid("{83BEF9A6-7642-47C9-9DCB-40AEB9476FDD}");
                    internal static readonly Guid MiddleVolgsk = new Guid("{83BEF9A6-7642-47C9-9DCB-40AEB9477FDD}");
                    internal static readonly Guid Samarskoe = new Guid("{83BEF9A6-7642-47C9-9DCB-40AEB9478FDD}");
                    internal static readonly Guid Nignegorodskoe = new Guid("{83BEF9A6-7642-47C9-9DCB-40AEB9479FDD}");
                }
                /// <summary>
                /// Five entries, the largest group after PMESCenter. They share most of their
                /// digits with MES.South, not with PMESWestSiberia.South.
                /// </summary>
                internal static class PMESSouth
                {
                    internal static readonly Guid Kaspiskoe = new Guid("{695F1185-D863-4BE0-BD7F-AD0167D7BFD1}");
                    internal static readonly Guid Kuban = new Guid("{695F1185-D863-4BE0-BD7F-AD0167D7BFD2}");
                    internal static readonly Guid Rostov = new Guid("{695F1185-D863-4BE0-BD7F-AD0167D7BFD3}");
                    internal static readonly Guid Stavropol = new Guid("{695F1185-D863-4BE0-BD7F-AD0167D7BFD4}");
                    internal static readonly Guid Sochi = new Guid("{695F1185-D863-4BE0-BD7F-AD0167D7BFD5}");
                }
                /// <summary>
                /// Four entries that vary near the end of the last block, next to the digits shared
                /// with MES.Ural.
                /// </summary>
                internal static class PMESUral
                {
                    internal static readonly Guid Perm = new Guid("{F859BF60-58C4-4CB9-963E-18C0EC2AE2AD}");
                    internal static readonly Guid Sverdlov = new Guid("{F859BF60-58C4-4CB9-963E-18C0EC2AE3AD}");
                    internal static readonly Guid SouthUral = new Guid("{F859BF60-58C4-4CB9-963E-18C0EC2AE4AD}");
                    internal static readonly Guid Orenburg = new Guid("{F859BF60-58C4-4CB9-963E-18C0EC2AE5AD}");
                }
                /// <summary>
                /// Four entries. The field South here is a different value from MES.South.
                /// </summary>
                internal static class PMESWestSiberia
                {
                    internal static readonly Guid West = new Guid("{99B2EC19-3516-4951-8DB8-3FE86A374DF7}");
                    internal static readonly Guid Centr = new Guid("{99B2EC19-3516-4951-8DB8-3FE86A375DF7}");
                    internal static readonly Guid South = new Guid("{99B2EC19-3516-4951-8DB8-3FE86A376DF7}");
                    internal static readonly Guid YamaloNenckoe = new Guid("{99B2EC19-3516-4951-8DB8-3FE86A377DF7}");
                }
                /// <summary>
                /// Five entries. The field WestSiberia here is a different value from
                /// MES.WestSiberia.
                /// </summary>
                internal static class PMESSiberia
                {
                    internal static readonly Guid Baikal = new Guid("{F935FC54-8C81-4BC3-9305-5406D598232F}");
                    internal static readonly Guid WestSiberia = new Guid("{F935FC54-8C81-4BC3-9305-5406D598233F}");
                    internal static readonly Guid Krasnoyrskoe = new Guid("{F935FC54-8C81-4BC3-9305-5406D598234F}");
                    internal static readonly Guid Kuzbass = new Guid("{F935FC54-8C81-4BC3-9305-5406D598235F}");
                    internal static readonly Guid Hakassk = new Guid("{F935FC54-8C81-4BC3-9305-5406D598236F}");
                }
                /// <summary>
                /// Three entries, the smallest PMES group.
                /// </summary>
                internal static class PMESEast
                {
                    internal static readonly Guid Amurskoe = new Guid("{047DD8E5-4FB3-47ED-850B-6EB5473DC325}");
                    internal static readonly Guid Primorsk = new Guid("{047DD8E5-4FB3-47ED-850B-6EB5473DC326}");
                    internal static readonly Guid Habarovsk = new Guid("{047DD8E5-4FB3-47ED-850B-6EB5473DC327}");
                }
            }
        }
        #endregion
    }
}
