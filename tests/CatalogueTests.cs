/*
 * Checks how catalogue projects and pay channels stored through RaceInfoManage come back as the
 * node tree from OrderManage and as the channel list. One test reads the catalogue that Shop.Open
 * stores; the other replaces it, including a replacement that fails part way.
 */
using System.Linq;
using DAL;
using DAL.Model;
using Xunit;

namespace Enterprise.Tests
{
    public class CatalogueTests : Db
    {
        [Fact]
        public void Downloaded_projects_make_the_tree_AddOrderPage_shows()
        {
            // The catalogue has one root that holds a folder with the lesson and, at top level,
            // the photo item with id 20. The lesson records its folder's name as parentName, the
            // photo has none, and one channel is stored.
            Shop.Open();

            var root = Assert.Single(OrderManage.GetAllNodes());
            Assert.Equal("骑马", root.name);
            var folder = root.subNodes.Single(n => !(n is Project));
            Assert.Equal("马术课", folder.name);
            var lesson = (Project)Assert.Single(folder.subNodes);
            Assert.Equal(ProjectTypes.AppointmentProject, lesson.type);
            Assert.Equal("马术课", lesson.parentName);
            Assert.Equal(200, lesson.price);
            // an item in a folder keeps its own member-pay rate and "本人" flag, not the folder's
            Assert.Equal(1, lesson.maxBalanceRate);
            Assert.True(lesson.limitOneself);
            var photo = (Project)root.subNodes.Single(n => n.id == 20);
            Assert.Equal(0.5M, photo.maxBalanceRate);
            Assert.Null(photo.parentName);

            Assert.Equal("美团", Assert.Single(RaceInfoManage.GetOtherTypes()).name);
        }

        [Fact]
        public void A_new_download_replaces_projects_and_syncs_channels_by_id()
        {
            Shop.Open();
            // InsertOrUpdate replaces the venue and its channels. UpdateProject with folder 2 and
            // its child 21 leaves 21 as the only leaf in place of Shop.Open's projects.
            RaceInfoManage.InsertOrUpdate(26, "新马场", "13900000000", new[] { new DAL.Model.OtherPayType { id = 1, name = "大众点评" }, new DAL.Model.OtherPayType { id = 2, name = "抖音" } });
            RaceInfoManage.UpdateProject(new[] { new Cash_Projects { id = 2, parentid = 0, name = "餐饮" }, new Cash_Projects { id = 21, parentid = 2, name = "咖啡", type = 1, price = 25 } });

            Assert.Equal("新马场", RaceInfoManage.GetRaceInfo().name);
            Assert.Equal(new[] { "大众点评", "抖音" }, RaceInfoManage.GetOtherTypes().OrderBy(t => t.id).Select(t => t.name));
            Assert.Equal(new[] { 21 }, Shop.Leaves().Select(p => p.id));
            // a download that fails part way keeps the projects already there
            Assert.ThrowsAny<System.Exception>(() => RaceInfoManage.UpdateProject(new[] { new Cash_Projects { id = 3, parentid = 0, name = "住宿" }, null }));
            Assert.Equal(new[] { 21 }, Shop.Leaves().Select(p => p.id));

            // A channel list without id 1 removes that channel and keeps id 2.
            RaceInfoManage.InsertOrUpdate(26, "新马场", "13900000000", new[] { new DAL.Model.OtherPayType { id = 2, name = "抖音" } });
            Assert.Equal(2, Assert.Single(RaceInfoManage.GetOtherTypes()).id);
        }
    }
}
