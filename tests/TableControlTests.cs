/*
 * Tests the controls built over asset tables. Each test stores rows with Store, opens a control
 * and checks its lookups. Store opens Storage<short, T> under the "Asset" tag. Dispose closes
 * every control and then disposes everything tagged "Asset", so no table carries into the next
 * test. Rows must be stored before a control opens. The group test opens ArtistControl with its
 * artist rows before GroupControl, so that groups can place their members.
 */
using System;
using System.Linq;
using com.quaretra.project.app.control;
using com.quaretra.project.app.control.contents;
using com.quaretra.project.app.view;
using com.quaretra.project.client.model.asset;
using com.quaretra.project.client.model.type;
using com.quaretra.project.client.storage;
using Ext.Unity3D.Cdn;
using Xunit;

namespace Tests
{
    public class TableControlTests : IDisposable
    {
        public void Dispose()
        {
            CardIntensifyControl.Close();
            CashPurchaseEventDataControl.Close();
            ComebackAttendanceControl.Close();
            ExtraResourceControl.Close();
            GroupControl.Close();
            ArtistControl.Close();
            DisposeMap.DisposeAllByTag("Asset");
        }

        private static void Store<T>(Func<T, short> keyOf, params T[] rows)
        {
            // keyOf picks each row's short key, here always its code.
            Storage<short, T>.Open(rows, v => keyOf(v), "Asset");
        }

        [Fact]
        public void CardIntensifyFindsByCodeAndByGradeAndLevel()
        {
            // Row 17 has a C1 rate of 0.9, a C1 price of 300 and an R10 rate of 0.1; row 0 has
            // only a C1 rate of 0.5.
            Store(r => r.code, new CardIntensifyData { code = 17, C1 = 0.9, C1Price = 300, R10 = 0.1 }, new CardIntensifyData { code = 0, C1 = 0.5 });
            CardIntensifyControl.Open();

            // Row 17 expands to 30 items, as many as GetCode has codes (0 through 29); Find(17,
            // 29) takes the one at code 29, the R10 rate.
            Assert.Equal(30, CardIntensifyControl.Find(17).Count);
            Assert.Equal(0.1, CardIntensifyControl.Find(17, 29).Rate);
            // Find(grade, level) looks up the row numbered by GetCode(grade, level): C1 is code 0,
            // so item 0 is row 0's C1 rate.
            Assert.Equal(0.5, CardIntensifyControl.Find(CardGrade.C, 1)[0].Rate);
            // The four-argument Find picks the row from the first grade and level, and the item
            // from the second pair: here row 17's C1 rate and price.
            var item = CardIntensifyControl.Find(CardGrade.S, 3, CardGrade.C, 1);
            Assert.Equal((0.9, 300), (item.Rate, item.Price));
            // S6 has no code, and neither does the target pair B6, so both lookups return null.
            Assert.Null(CardIntensifyControl.Find(CardGrade.S, 6));
            Assert.Null(CardIntensifyControl.Find(CardGrade.S, 3, CardGrade.B, 6));
        }

        [Theory]
        [InlineData(CardGrade.C, 1, 0)]
        [InlineData(CardGrade.R, 10, 29)]
        [InlineData(CardGrade.C, 6, -1)]
        [InlineData(CardGrade.R, 11, -1)]
        public void GetCodeCoversTheWholeTableOnly(CardGrade grade, short level, short code)
        {
            // Codes run from 0 for C1 to 29 for R10; C6 and R11 lie outside the table and give -1.
            Assert.Equal(code, CardIntensifyControl.GetCode(grade, level));
        }

        [Fact]
        public void CashPurchaseEventsAnswerByCodeDiamondCodeAndTerm()
        {
            var start = new DateTime(2026, 12, 1, 12, 0, 0);
            // Event 1 has a buy limit of 2 and runs for one day. Event 2 shares diamond store code
            // 7 but has no dates and a buyCount of 0.
            Store(r => r.code,
                new CashPurchaseEventData { code = 1, diamondStoreCode = 7, buyCount = 2, productImage = "http://cdn.test/event1.png?3", startDate = start, endDate = start.AddDays(1) },
                new CashPurchaseEventData { code = 2, diamondStoreCode = 7, buyCount = 0 });
            CashPurchaseEventDataControl.Open();

            // No row has code 0, so the lookup returns null.
            Assert.Null(CashPurchaseEventDataControl.GetData(0));
            Assert.Equal(2, CashPurchaseEventDataControl.GetDataWithDiamondCode(7).Length);
            // A store code that no event uses gives an empty array, not null.
            Assert.Empty(CashPurchaseEventDataControl.GetDataWithDiamondCode(8));
            var data = CashPurchaseEventDataControl.GetData(1);
            // Opening the control queues each product image for download.
            Assert.Contains(data.ProductImagePath, AssetControl.DownloadList);

            // An event becomes valid only 5 minutes after its start; one tick earlier it is not.
            Assert.False(data.IsValid(start.AddMinutes(5).AddTicks(-1)));
            Assert.True(data.IsValid(start.AddMinutes(5)));
            // An hour before its end the event is already invalid.
            Assert.False(data.IsValid(start.AddDays(1).AddMinutes(-60)));
            data.PaymentCount = 2;
            // Once PaymentCount reaches buyCount (2), the event is invalid even inside its term.
            Assert.False(data.IsValid(start.AddHours(1)));
            Assert.False(CashPurchaseEventDataControl.GetData(2).IsValid(start));
        }

        [Fact]
        public void ComebackAttendanceKeepsOnlyValidSlotsInOrder()
        {
            // Only slot 1 (icon 10, quantity 5) and slot 4 (icon 40, quantity 1) are kept. Slot 2
            // has no icon, slot 3 a quantity of 0, slot 5 no icon type and slot 6 no quantity.
            Store(r => r.code, new ComebackAttendanceData
            {
                code = 3,
                iconType1 = 1, icon1 = 10, quantity1 = 5,
                iconType2 = 1, quantity2 = 5,
                iconType3 = 1, icon3 = 30, quantity3 = 0,
                iconType4 = 2, icon4 = 40, quantity4 = 1, localeName4 = 99,
                icon5 = 50, quantity5 = 1,
                iconType6 = 1, icon6 = 60,
            });
            ComebackAttendanceControl.Open();

            // Kept slots stay in slot order.
            Assert.Equal(new short?[] { 10, 40 }, ComebackAttendanceControl.Find(3).Item.Select(i => i.Icon));
            Assert.Null(ComebackAttendanceControl.Find(4));
        }

        [Fact]
        public void ExtraResourcesResolveVideosFolderAndIcons()
        {
            // Each row's url ends in a "?5" query and names its code, so each resolved path can be
            // told apart.
            var rows = new short[] { 1, 2, 3, 4, 1004, 201, 999, 200, 1000 }.Select(c => new ExtraResourceData { code = c, url = "http://cdn.test/r" + c + "?5" }).ToArray();
            Store(r => r.code, rows);
            ExtraResourceControl.Open();

            // Opening fills BackgroundVideo.Uri; slots 0, 2 and 4 end with the main, easy and hard
            // videos.
            Assert.EndsWith("/cdn/video/main.mp4", BackgroundVideo.Uri[0]);
            Assert.EndsWith("/cdn/video/easy.mp4", BackgroundVideo.Uri[2]);
            Assert.EndsWith("/cdn/video/hard.mp4", BackgroundVideo.Uri[4]);
            // Row 1004 installs into the autosync folder and row 999 under image/icon; row 201 is
            // queued for download.
            Assert.EndsWith("/cdn/autosync", WWWFile.DownloadPath.GetFileInstalledUri(ExtraResourceControl.Find(1004).DownloadPath));
            Assert.Contains(ExtraResourceControl.Find(201).DownloadPath, AssetControl.DownloadList);
            Assert.EndsWith("/cdn/image/icon/999", WWWFile.DownloadPath.GetFileInstalledUri(ExtraResourceControl.Find(999).DownloadPath));
            // Row 200 is not valid, and row 1000 gets no download path.
            Assert.False(ExtraResourceControl.Find(200).IsValid);
            Assert.Null(ExtraResourceControl.Find(1000).DownloadPath);
        }

        [Fact]
        public void GroupsPlaceMembersAndListTheDisplayedOnes()
        {
            var now = DateTime.Now;
            Store(r => r.code,
                new ArtistData { code = 1, groupCode = 10, index = 1, position = PositionType.Vocal },
                new ArtistData { code = 2, groupCode = 10, index = 0, position = PositionType.Vocal },
                new ArtistData { code = 3, groupCode = 10, index = 2, position = PositionType.Dance },
                new ArtistData { code = 4, groupCode = 20, index = 0 });
            ArtistControl.Open();
            Store(r => r.code,
                new GroupData { code = 10, index = 2, memberCount = 3, emblemIndex = 1, emblemImage = "http://cdn.test/e10.png?4" },
                new GroupData { code = 20, index = 1, memberCount = 1 },
                new GroupData { code = 30, index = 0, memberCount = 0, startDate = now.AddDays(1) });
            GroupControl.Open();

            var group = GroupControl.Find(10);
            // Members are placed by their index, not by their code: artist 2 (index 0), then 1,
            // then 3.
            Assert.Equal(new short[] { 2, 1, 3 }, Enumerable.Range(0, 3).Select(i => group.ArtistList[i].Code));
            Assert.Equal(2, group.SummaryCount);
            // The display list is ordered by group index, so 20 (index 1) comes before 10 (index
            // 2); 30 is not shown yet.
            Assert.Equal(new short[] { 20, 10 }, Enumerable.Range(0, GroupControl.DisplayList.Count).Select(i => GroupControl.DisplayList[i].Code));
            Assert.Contains(group.EmblemImagePath, AssetControl.DownloadList);
            Assert.True(GroupControl.IsDone);
            // An artist that is not in the group gives -1.
            Assert.Equal(-1, group.GetArtistIndex(99));

            // Close empties both the lookup and the display list.
            GroupControl.Close();
            Assert.Null(GroupControl.Find(10));
            Assert.Null(GroupControl.DisplayList);
        }

        [Fact]
        public void ClosedTablesAnswerNull()
        {
            // Only the storage is opened and no control, so every lookup answers null.
            Store(r => r.code, new ExtraResourceData { code = 1, url = "http://cdn.test/x" });
            Assert.Null(CardIntensifyControl.Find(0));
            Assert.Null(CashPurchaseEventDataControl.GetData(1));
            Assert.Null(ComebackAttendanceControl.Find(1));
            Assert.Null(ExtraResourceControl.Find(1));
            Assert.Null(GroupControl.Find(1));
        }
    }
}
