/*
 * Named Guid values, grouped into static nested classes so that callers write paths such as
 * GuideHelper.WireBrand.AC or GuideHelper.VoltageClass.Voltage110. Each value is a static readonly
 * field parsed from a string when its class is first used. The ids are therefore not compile-time
 * constants: they cannot serve as case labels, constant patterns or attribute arguments, and every
 * comparison against them uses Guid value equality. Every nested class has its own type
 * initializer, so a malformed string fails only that class, as a TypeInitializationException on
 * first access.
 */
using System;

namespace MvlHelper
{
    /// <summary>
    /// A static class cannot be instantiated, and its only content is the nested groups below. Guid
    /// is a struct, so reading a field hands the caller a copy, and code outside cannot alter the
    /// stored id.
    /// </summary>
    public static class GuideHelper
    {
        /// <summary>
        /// Three role ids. A role check matches by Guid value equality, so a Guid read from storage
        /// equals Admin whenever its 128 bits match, whatever string form produced it.
        /// </summary>
        public static class Roles
        {
            public static readonly Guid Admin = new Guid("{D1A69991-21E0-420C-ABF3-3C84BECFF5DF}");
            public static readonly Guid Calculator = new Guid("{0BC1DA6F-A271-4393-BB71-6319773CE77B}");
            public static readonly Guid Estimator = new Guid("{FD6886D2-5A3E-4125-943A-FC76E4B26FE1}");
        }

        /// <summary>
        /// A public class whose only public member is IA. The MES tree below is internal, so code
        /// in other assemblies sees only that one field.
        /// </summary>
        public static class Dc
        {
            public static readonly Guid IA = new Guid("{5D311666-BAEE-4BE4-B272-EED49E857548}");

            /// <summary>
            /// Internal, so only this assembly can reach these fields, even though Dc itself is
            /// public. Each of the eight fields has a nested class named PMES plus the same suffix,
            /// for example Center and PMESCenter. The field and the class are separate declarations
            /// with nothing linking them, so keeping the pairing means adding both by hand.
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
                /// Seven ids, internal by way of MES, reached through the full path, for example
                /// GuideHelper.Dc.MES.PMESCenter.Moscow from inside this assembly.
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
                }

                /// <summary>
                /// Four ids. The PMES classes are independent static classes and none refers to
                /// another, so an edit to one group leaves the others untouched.
                /// </summary>
                internal static class PMESNorthWest
                {
                    internal static readonly Guid Karelskoe = new Guid("{C6C34F73-5271-4C82-9737-B6F278590612}");
                    internal static readonly Guid Leningrad = new Guid("{C6C34F73-5271-4C82-9737-B6F278590613}");
                    internal static readonly Guid Novgorod = new Guid("{C6C34F73-5271-4C82-9737-B6F278590614}");
                    internal static readonly Guid North = new Guid("{C6C34F73-5271-4C82-9737-B6F278590615}");
                }
                internal static class PMESVolga
                {
                    internal static readonly Guid DownVogsk = new Guid("{83BEF9A6-7642-47C9-9DCB-40AEB9476FDD}");
                    internal static readonly Guid MiddleVolgsk = new Guid("{83BEF9A6-7642-47C9-9DCB-40AEB9477FDD}");
                    internal static readonly Guid Samarskoe = new Guid("{83BEF9A6-7642-47C9-9DCB-40AEB9478FDD}");
                    internal static readonly Guid Nignegorodskoe = new Guid("{83BEF9A6-7642-47C9-9DCB-40AEB9479FDD}");
                }
                internal static class PMESSouth
                {
                    internal static readonly Guid Kaspiskoe = new Guid("{695F1185-D863-4BE0-BD7F-AD0167D7BFD1}");
                    internal static readonly Guid Kuban = new Guid("{695F1185-D863-4BE0-BD7F-AD0167D7BFD2}");
                    internal static readonly Guid Rostov = new Guid("{695F1185-D863-4BE0-BD7F-AD0167D7BFD3}");
                    internal static readonly Guid Stavropol = new Guid("{695F1185-D863-4BE0-BD7F-AD0167D7BFD4}");
                    internal static readonly Guid Sochi = new Guid("{695F1185-D863-4BE0-BD7F-AD0167D7BFD5}");
                }
                internal static class PMESUral
                {
                    internal static readonly Guid Perm = new Guid("{F859BF60-58C4-4CB9-963E-18C0EC2AE2AD}");
                    internal static readonly Guid Sverdlov = new Guid("{F859BF60-58C4-4CB9-963E-18C0EC2AE3AD}");
                    internal static readonly Guid SouthUral = new Guid("{F859BF60-58C4-4CB9-963E-18C0EC2AE4AD}");
                    internal static readonly Guid Orenburg = new Guid("{F859BF60-58C4-4CB9-963E-18C0EC2AE5AD}");
                }
                internal static class PMESWestSiberia
                {
                    internal static readonly Guid West = new Guid("{99B2EC19-3516-4951-8DB8-3FE86A374DF7}");
                    internal static readonly Guid Centr = new Guid("{99B2EC19-3516-4951-8DB8-3FE86A375DF7}");
                    /// <summary>
                    /// This South is not MES.South, nor any PMESSouth field. Only the qualifying
                    /// class name tells the compiler which one is meant, so copy the full path when
                    /// using or editing it.
                    /// </summary>
                    internal static readonly Guid South = new Guid("{99B2EC19-3516-4951-8DB8-3FE86A376DF7}");
                    internal static readonly Guid YamaloNenckoe = new Guid("{99B2EC19-3516-4951-8DB8-3FE86A377DF7}");
                }
                internal static class PMESSiberia
                {
                    internal static readonly Guid Baikal = new Guid("{F935FC54-8C81-4BC3-9305-5406D598232F}");
                    /// <summary>
                    /// Not the same field as MES.WestSiberia, and unrelated to the PMESWestSiberia
                    /// class. Same-name collisions across nesting levels compile without any
                    /// warning.
                    /// </summary>
                    internal static readonly Guid WestSiberia = new Guid("{F935FC54-8C81-4BC3-9305-5406D598233F}");
                    internal static readonly Guid Krasnoyrskoe = new Guid("{F935FC54-8C81-4BC3-9305-5406D598234F}");
                    internal static readonly Guid Kuzbass = new Guid("{F935FC54-8C81-4BC3-9305-5406D598235F}");
                    internal static readonly Guid Hakassk = new Guid("{F935FC54-8C81-4BC3-9305-5406D598236F}");
                }
                internal static class PMESEast
                {
                    internal static readonly Guid Amurskoe = new Guid("{047DD8E5-4FB3-47ED-850B-6EB5473DC325}");
                    internal static readonly Guid Primorsk = new Guid("{047DD8E5-4FB3-47ED-850B-6EB5473DC326}");
                    internal static readonly Guid Habarovsk = new Guid("{047DD8E5-4FB3-47ED-850B-6EB5473DC327}");
                }
            }
        }

        /// <summary>
        /// Sixteen wire brand ids, public like every group outside Dc.MES. Some names here, such as
        /// AC and C, also exist as EPhase members, but these are Guid fields, not enum values. The
        /// two never convert into each other, and mixing them up fails to compile.
        /// </summary>
        public static class WireBrand
        {
            //Старые провода
            public static readonly Guid A = new Guid("{F217F2DC-9F27-4128-BF8A-D17F3A813BF9}");
            public static readonly Guid AC = new Guid("{0F7D2598-88C5-4A6E-BB43-7B30A2CD91E5}");
            public static readonly Guid C = new Guid("{E9EDEE5D-3713-4F5C-8B88-A26BDE2CA476}");
            public static readonly Guid M = new Guid("{E6D2EA96-5BF5-41C8-83C4-637E85902F34}");

            public static readonly Guid SIP = new Guid("{77CB5A11-1372-444D-A321-26AC7E5F245A}");

            public static readonly Guid PSO = new Guid("{0E3E1296-0ACA-4C41-87FD-561055CD8B9C}");
            public static readonly Guid PS = new Guid("{9A0BE6A4-1530-4FFF-8990-4A3D215C901C}");

            public static readonly Guid AKP = new Guid("{A922D3BA-BE3C-4E73-AA81-1FF2392D7485}");
            //AC-сталь алюминиевый провод с каркасом из стальных оцинкованных проволок нормальной точности
            public static readonly Guid ACKC = new Guid("{1B847365-24DE-4884-AF77-F0027553B11B}");
            //AC-сталь алюминиевый провод с каркасом из стальных оцинкованных проволок нормальной прочности
            public static readonly Guid ACKP = new Guid("{790B14B9-6FD4-4651-8357-27ED11BB2203}");
            //AC-сталь алюминиевый провод с каркасом из стальных оцинкованных проволок нормальной точности
            public static readonly Guid ACK = new Guid("{0FFB0193-7F09-4C2C-B8DE-482BEC27782B}");
            //AH-сплав алюминиевый провод повышенной прочности, повышенной точности
            public static readonly Guid AH = new Guid("{CE62334D-E6B1-4AA6-8121-C4D2BDDD55FB}");
            public static readonly Guid AHKP = new Guid("{13C4BF23-2370-440E-A277-BCEC7636B3D0}");
            //AH-сплав алюминиевый провод повышенной точности
            public static readonly Guid AG = new Guid("{70FCE1EF-C6F8-43CB-AE26-61146A1E6F25}");
            //AH-сплав алюминиевый провод нормальной точности
            public static readonly Guid AGKP = new Guid("{C0F1F9AE-EFF4-46C8-AE48-376A63F4418B}");

            public static readonly Guid AACSR = new Guid("{1FA1BCAD-FDB8-4D8B-87E2-DD51A7236D38}");
        }
        
        /// <summary>
        /// Four ids. Like every group here, nothing checks that a stored Guid is one of them, so an
        /// unknown value simply fails every == comparison.
        /// </summary>
        public static class TypeAir
        {
            public static readonly Guid Sunny = new Guid("{8D0A2F37-0C55-4472-8967-C2F6A39D537C}");
            public static readonly Guid NotInclude = new Guid("{E2A2DBC7-30BA-41EF-8C14-6AB369BF6869}");
            public static readonly Guid Dirty = new Guid("{BC7CF788-1B24-4DD0-A90E-3EC62AE64B6A}");
            public static readonly Guid Polluted = new Guid("{471A626A-20F5-4FA4-81C7-8E62DC79C905}");
        }

        /// <summary>
        /// Seven ids. None of these groups is enum-typed, so a terminal equipment id passed where a
        /// wire brand id is expected still compiles; choose the group by its class name.
        /// </summary>
        public static class TypeTerminalEquipment
        {
            public static readonly Guid SwitchOff = new Guid("{9A0C2925-EAA5-4E41-8B91-7A01A1EA37FB}");
            /// <summary>
            /// Blocker and CurrentTransformer are written without braces. The Guid string
            /// constructor accepts both the braced and the bare hyphenated forms, so they parse to
            /// ordinary values like the rest.
            /// </summary>
            public static readonly Guid Blocker = new Guid("E4BCAE26-60AA-4124-ABF8-262DEDA9150A");
            public static readonly Guid CurrentTransformer = new Guid("74D5F32C-B039-4EB0-B821-315C29EAA492");
            public static readonly Guid Disconnector = new Guid("{DD7EEF9B-9136-4AD1-8289-38BB0E067F23}");
            public static readonly Guid CableLine = new Guid("{37BB5425-E516-4D8B-868A-D664EB98578D}");
            public static readonly Guid Bus = new Guid("{966FA288-E188-4DEB-A8AD-45F11571DB3E}");
            public static readonly Guid Tire = new Guid("{2D6C097B-62D6-4B65-9E86-DB17AD98F956}");
        }

        /// <summary>
        /// Twenty-three barrier ids. VoltageLine110, VoltageLine150 and VoltageLine220 are distinct
        /// from VoltageClass.Voltage110 and its neighbours. Because all of them are plain Guid,
        /// using one where the other belongs compiles and only fails to match at run time.
        /// </summary>
        public static class TypeBarrier
        {
            public static readonly Guid CarRoad = new Guid("{59D96F9A-E13F-4711-88C9-696A3BC9821B}");
            public static readonly Guid MeliorationChannel = new Guid("{FE75634D-B993-4B58-AAC3-87E1F511358B}");
            public static readonly Guid BuildConstraction = new Guid("{5E519282-6C55-4703-9ED6-96B231DD1D16}");
            public static readonly Guid VoltageLine110 = new Guid("{ADB86D2D-776C-4C72-80E6-BF5EA06E82F9}");
            public static readonly Guid VoltageLine150 = new Guid("{5D766F97-8392-4F67-AC87-ACD0C3418EE2}");
            public static readonly Guid VoltageLine220 = new Guid("{95BD6E66-C8EB-49CF-ADE7-72A6D4BB0B4D}");
            public static readonly Guid LineLink = new Guid("{1732AD20-1F90-4B68-9CDB-61C4C4A8638E}");
            public static readonly Guid IronRoadCommunity = new Guid("{3F133D15-C215-493E-A1FF-4C57BA1A5E44}");
            public static readonly Guid IronRoadBroadGauge = new Guid("{70ECBC9D-1BF7-4EBB-926B-B84AE2313295}");
            public static readonly Guid IronRoadNarrowGauge = new Guid("{0E283C29-0D2F-4096-9D4E-79B4440DE5E2}");
            public static readonly Guid SupportIronRoad = new Guid("{B5603B6A-60CB-4312-A427-B4E79644B997}");
            public static readonly Guid TracklessTrolleyLine = new Guid("{396C313E-7A0D-48E8-A0A8-3A7FF595054F}");
            public static readonly Guid TramLine = new Guid("{EBC04CB1-BD10-43F0-AB26-4FCEF2218F03}");
            public static readonly Guid SupportTramLine = new Guid("{87B24705-FAD1-4133-A86A-E7B937769F6E}");
            public static readonly Guid ShipOnWater = new Guid("{F4B013E8-8103-4B68-A86C-2BCDA0F3A0D7}");
            public static readonly Guid WorkStationReparShip = new Guid("{2A8B7833-0658-419F-B114-C7D28B871D64}");
            public static readonly Guid IceOnWater = new Guid("{1909812B-C33C-4AB1-AE79-051539323E78}");
            public static readonly Guid NotShippedWatter = new Guid("{DDABD65F-0DB4-455C-BED3-B7B3B6416BEF}");
            public static readonly Guid IceNotShippedWatter = new Guid("{AE80C6BB-A958-407E-A05B-73594148C5A9}");
            public static readonly Guid EdgeSlopDam = new Guid("{D704509C-B89B-426C-BC81-902F2155C6D9}");
            public static readonly Guid InclinedSlopDam = new Guid("{A1A3B4A8-F83A-4361-8A03-FC15E4AFF206}");
            public static readonly Guid SurfaceSpillingDam = new Guid("{037FF7F9-5723-4D56-ACDD-12AF51B79A72}");
            public static readonly Guid CableCar = new Guid("{C6B8873E-3091-438B-9892-794D6ABE8B48}");
        }

        /// <summary>
        /// Nine voltage class ids, listed highest first; the order has no effect, since fields are
        /// reached by name. This nested class shares its name with the VoltageClass type used by
        /// IAllowableDistance. Behind the GuideHelper prefix there is no clash, but importing
        /// GuideHelper with using static can make the short name ambiguous.
        /// </summary>
        public static class VoltageClass
        {
            public static readonly Guid Voltage650 = new Guid("{FC49A731-38AD-4252-BCA3-A39F106C411B}");
            public static readonly Guid Voltage550 = new Guid("{B7E10316-0F85-428F-96A1-8C5625BC4617}");
            public static readonly Guid Voltage400 = new Guid("{621FEC1A-6358-456E-B47C-6EBC95C0C31B}");
            public static readonly Guid Voltage330 = new Guid("{F5C39417-5550-4B44-BF67-080BA298496F}");
            public static readonly Guid Voltage220 = new Guid("{447A74D2-292D-4222-8FE1-1E59A386FEF0}");
            public static readonly Guid Voltage150 = new Guid("{667E563C-D5C6-4550-BB58-BD3FE0440878}");
            public static readonly Guid Voltage110 = new Guid("{A7202D1A-49A6-4881-9419-270F6E272432}");
            public static readonly Guid Voltage35 = new Guid("{D886B8B4-1246-46E6-98E6-03CB886BBA57}");
            public static readonly Guid Voltage6 = new Guid("{B91D390B-6B55-4AC2-BE60-0EA53532A1D4}");
        }

        /// <summary>
        /// Three ids. Pue6 and Pue7 here are Guid fields, while TypeTerrainWind.Pue6 and
        /// TypeTerrainWind.Pue7 are nested classes of the same names. To the compiler,
        /// GuideHelper.AllowDirectory.Pue6 and GuideHelper.TypeTerrainWind.Pue6 are unrelated.
        /// </summary>
        public static class AllowDirectory
        {
            public static readonly Guid Pue6 = new Guid("{5D92FA81-9CA1-45E7-97E8-7894BA72183A}");
            public static readonly Guid Pue7 = new Guid("{BC8BB17F-A631-4BEF-ABF3-594EE6F03BC6}");

            public static readonly Guid Gost839_80 = new Guid("{40E826E6-8E04-4E6F-9618-26F4CE54D85A}");
        }

        /// <summary>
        /// Four terrain ids, unrelated in code to TypeTerrainWind below; the two classes share only
        /// a name prefix.
        /// </summary>
        public static class TypeTerrain
        {
            public static readonly Guid InhabitedArea = new Guid("{6F9935B9-EFAD-42AA-B082-8B4151D85479}");
            public static readonly Guid HardReachTerrain = new Guid("{A90C5C50-9BAD-4862-834A-89E3383BB533}");
            public static readonly Guid UninhabitedArea = new Guid("{1CE045C8-C0B8-4EC2-A43D-B74D5F37346C}");
            public static readonly Guid InaccessibleSlopes = new Guid("{10FEB6BD-C812-40D3-8C14-0327076451CE}");
        }

        /// <summary>
        /// Two parallel trees, Pue6 and Pue7. Each holds Plain, MountainValleys and
        /// ConvexReliefAreas ids, plus one factor class per terrain. The trees differ in which H
        /// fields they declare, so a factor looked up by name must exist in the chosen tree, or the
        /// reference does not compile.
        /// </summary>
        public static class TypeTerrainWind
        {
            /// <summary>
            /// Three terrain ids and three factor classes; each factor class lists the same seven
            /// names, H10, H15, H20, H30, H40, H50 and H60.
            /// </summary>
            public static class Pue6
            {
                public static readonly Guid Plain = new Guid("{D5207AF3-D314-48ED-B903-63B2E3978FF4}");
                public static readonly Guid MountainValleys = new Guid("{651D0097-DF5D-447B-ABB7-4A813482F8BA}");
                public static readonly Guid ConvexReliefAreas = new Guid("{9DF53F94-8FAD-4428-B3FB-51AA204A9EB7}");

                /// <summary>
                /// Field names repeat across all three Pue6 factor classes, so the terrain an id
                /// belongs to comes only from the class used: Pue6.PlainFactor.H20 and
                /// Pue6.MountainValleyFactor.H20 are different Guids.
                /// </summary>
                public static class PlainFactor
                {
                    public static readonly Guid H10 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6754}");
                    public static readonly Guid H15 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6755}");
                    public static readonly Guid H20 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6756}");
                    public static readonly Guid H30 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6757}");
                    public static readonly Guid H40 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6758}");
                    public static readonly Guid H50 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6759}");
                    public static readonly Guid H60 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6760}");
                }

                public static class MountainValleyFactor
                {
                    public static readonly Guid H10 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6761}");
                    public static readonly Guid H15 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6762}");
                    public static readonly Guid H20 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6763}");
                    public static readonly Guid H30 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6764}");
                    public static readonly Guid H40 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6765}");
                    public static readonly Guid H50 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6766}");
                    public static readonly Guid H60 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6767}");
                }

                public static class ConvexReliefFactor
                {
                    public static readonly Guid H10 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6768}");
                    public static readonly Guid H15 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6769}");
                    public static readonly Guid H20 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6770}");
                    public static readonly Guid H30 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6771}");
                    public static readonly Guid H40 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6772}");
                    public static readonly Guid H50 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6773}");
                    public static readonly Guid H60 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6774}");
                }
            }

            /// <summary>
            /// Declares Plain, then ConvexReliefAreas, then MountainValleys, an order that differs
            /// from Pue6; declaration order has no effect on lookup by name.
            /// </summary>
            public static class Pue7
            {
                public static readonly Guid Plain = new Guid("{10575571-A8B8-4A08-8BDC-076B5E6ECC59}");
                public static readonly Guid ConvexReliefAreas = new Guid("{D5641C97-0735-4E7F-893B-28488D2C15CD}");
                public static readonly Guid MountainValleys = new Guid("{615875C0-D2CD-44A2-8267-43271EC1436A}");

                /// <summary>
                /// Only H15, H20, H40 and H60 exist in the Pue7 factor classes. A request for H10,
                /// H30 or H50 has to use the Pue6 tree or a fallback chosen by the caller.
                /// </summary>
                public static class PlainFactor
                {
                    public static readonly Guid H15 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6775}");
                    public static readonly Guid H20 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6776}");
                    public static readonly Guid H40 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6777}");
                    public static readonly Guid H60 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6778}");
                }

                public static class MountainValleyFactor
                {
                    public static readonly Guid H15 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6779}");
                    public static readonly Guid H20 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6780}");
                    public static readonly Guid H40 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6781}");
                    public static readonly Guid H60 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6782}");
                }

                public static class ConvexReliefFactor
                {
                    public static readonly Guid H15 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6783}");
                    public static readonly Guid H20 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6784}");
                    public static readonly Guid H40 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6785}");
                    public static readonly Guid H60 = new Guid("{1CEF40D7-A29A-492D-8E98-1F9B9F7C6786}");
                }
            }
        }
    }
}
