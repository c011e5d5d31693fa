-- vallaTro: tables and seed (T-SQL)
CREATE TABLE [vallaTro_Channel] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Cid] int DEFAULT 0,
    [FatherID] int DEFAULT 0,
    [Name] nvarchar(100),
    [Mold] int DEFAULT 1,
    [OutSideLink] int DEFAULT 0,
    [Display] int DEFAULT 1,
    [OrderNum] int DEFAULT 0
)
GO
CREATE TABLE [vallaTro_Content] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Cid] int DEFAULT 0,
    [Sid] int DEFAULT 0,
    [Title] nvarchar(200),
    [SubTitle] nvarchar(200),
    [Title_Color] nvarchar(50),
    [Title_Style] nvarchar(50),
    [Author] nvarchar(100),
    [Source] nvarchar(200),
    [Jumpurl] nvarchar(500) DEFAULT '',
    [Keywords] nvarchar(500),
    [Description] nvarchar(2000),
    [Indexpic] nvarchar(500),
    [Views] int DEFAULT 0,
    [DiggNumber] int DEFAULT 0,
    [Commend] int DEFAULT 0,
    [IsComment] int DEFAULT 1,
    [IsDigg] int DEFAULT 0,
    [Display] int DEFAULT 0,
    [Createtime] datetime DEFAULT (getdate()),
    [Modifytime] datetime DEFAULT (getdate()),
    [OrderNum] int DEFAULT 0,
    [Contents] ntext,
    [FieldsInfo] ntext
)
GO
CREATE TABLE [vallaTro_Special] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [SpecialName] nvarchar(100),
    [SpecialTitle] nvarchar(200),
    [SpecialKeyword] nvarchar(500),
    [SpecialDescription] nvarchar(2000),
    [SpecialTemplate] nvarchar(200),
    [SpecialUrl] nvarchar(500),
    [Display] int DEFAULT 1,
    [OrderNum] int DEFAULT 0
)
GO
CREATE TABLE [vallaTro_Dict] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DictType] int DEFAULT 0,
    [DictName] nvarchar(200),
    [Display] int DEFAULT 1,
    [OrderNum] int DEFAULT 0
)
GO
CREATE TABLE [vallaTro_Plugs_Comment] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserID] int DEFAULT 0,
    [Cid] int DEFAULT 0,
    [Sid] int DEFAULT 0,
    [Tid] int DEFAULT 0,
    [CommentID] int DEFAULT 0,
    [CommentNickname] nvarchar(100),
    [CommentContents] ntext,
    [CommentIP] nvarchar(50),
    [CommentTime] datetime,
    [CommentSupport] int DEFAULT 0,
    [CommentOppose] int DEFAULT 0,
    [Display] int DEFAULT 0,
    [OrderNum] int DEFAULT 0
)
GO
CREATE TABLE [vallaTro_Plugs_Digg] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Tid] int DEFAULT 0,
    [DiggIP] nvarchar(50),
    [DiggPoint] int DEFAULT 0,
    [DiggTime] datetime,
    [CookieSessionKey] nvarchar(200)
)
GO
CREATE TABLE [vallaTro_Plugs_Guestbook] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Display] int DEFAULT 0
)
GO
CREATE TABLE [vallaTro_Upload] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UpType] int DEFAULT 0,
    [Aid] int DEFAULT 0,
    [Cid] int DEFAULT 0,
    [Dir] nvarchar(500),
    [Ext] nvarchar(20),
    [Time] datetime
)
GO
CREATE TABLE [vallaTro_User] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserGuid] uniqueidentifier NOT NULL,
    [UserName] nvarchar(50),
    [UserPass] nvarchar(50),
    [UserTrueName] nvarchar(50),
    [UserType] int DEFAULT 0,
    [UserPower] nvarchar(1000),
    [SecurityCode] nvarchar(100)
)
GO
CREATE TABLE [vallaTro_Custom_Tags] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(100),
    [Contents] ntext
)
GO
CREATE TABLE [vallaTro_WeiXin_Dial] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Cid] int DEFAULT 0,
    [FatherID] int DEFAULT 0,
    [ChildID] nvarchar(1000),
    [ChildIDs] nvarchar(4000),
    [DeepPath] int DEFAULT 0,
    [Name] nvarchar(100),
    [Description] ntext,
    [Display] int DEFAULT 0,
    [OrderNum] int DEFAULT 0
)
GO
CREATE TABLE [vallaTro_WeiXin_Menu] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Cid] int DEFAULT 0,
    [FatherID] int DEFAULT 0,
    [ChildID] nvarchar(1000),
    [ChildIDs] nvarchar(4000),
    [DeepPath] int DEFAULT 0,
    [MenuType] nvarchar(50),
    [Name] nvarchar(100),
    [MenuKey] nvarchar(100),
    [MenuUrl] nvarchar(500),
    [MenuContents] ntext,
    [Display] int DEFAULT 0,
    [OrderNum] int DEFAULT 0
)
GO
CREATE TABLE [vallaTro_WeiXin_PushMsg] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [PushMsgIDList] nvarchar(500),
    [PushMsgState] int DEFAULT 0,
    [PushMsgUser] nvarchar(50),
    [PushMsgTime] datetime,
    [PushMediaID] nvarchar(200),
    [PushMsgID] nvarchar(100)
)
GO
CREATE TABLE [vallaTro_WeiXin_User] (
    [ID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserGuid] uniqueidentifier NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
    [Subscribe] int DEFAULT 0,
    [Openid] nvarchar(100),
    [NickName] nvarchar(100),
    [Sex] int DEFAULT 0,
    [City] nvarchar(50),
    [Country] nvarchar(50),
    [Province] nvarchar(50),
    [Language] nvarchar(50),
    [HeadImgUrl] nvarchar(500),
    [Subscribe_Time] datetime,
    [UnionID] nvarchar(100),
    [Remark] nvarchar(200),
    [GroupID] int DEFAULT 0
)
GO
INSERT INTO [vallaTro_User] ([UserGuid], [UserName], [UserPass], [UserTrueName], [UserType], [UserPower], [SecurityCode])
VALUES ('5f3c2a9e-8d41-4b6a-9c07-2e1d6b8a4f13', 'admin', '7fef6171469e80d32c0559f88b377245', '管理员', 1, 'a4,c,c2,e5,f1,f2,f3,f4,f5', '')
GO
