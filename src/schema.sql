-- SyriNix database schema: the account tables data_auto and data_actu (same columns).
-- Loadable more than once; run against database `syrinix`.

CREATE TABLE IF NOT EXISTS `data_auto` (
    `Email` VARCHAR(100) NOT NULL PRIMARY KEY,
    `User_email` VARCHAR(100) DEFAULT NULL,
    `User_key` VARCHAR(100) DEFAULT NULL,
    `User_act_key` VARCHAR(10) DEFAULT 'False',
    `ERROR` VARCHAR(10) DEFAULT 'N',
    `name` VARCHAR(50) DEFAULT NULL,
    `regtime` VARCHAR(100) DEFAULT '',
    `isact` VARCHAR(10) DEFAULT 'False',
    `shareNickName` VARCHAR(50) DEFAULT NULL,
    `phoneNum` VARCHAR(20) DEFAULT NULL,
    `fixedPhone` VARCHAR(20) DEFAULT NULL,
    `qqNum` VARCHAR(20) DEFAULT NULL,
    `realName` VARCHAR(50) DEFAULT NULL,
    `address` VARCHAR(200) DEFAULT NULL,
    `postalCode` VARCHAR(10) DEFAULT NULL,
    `MyCharts` VARCHAR(20) DEFAULT '0',
    `MyEarn` VARCHAR(20) DEFAULT '0',
    `MyTodayProfit` VARCHAR(20) DEFAULT '0',
    `MyPointToday` VARCHAR(20) DEFAULT '0',
    `MyTodayEarn` VARCHAR(20) DEFAULT '0',
    `MyCalendarMark` VARCHAR(100) DEFAULT '',
    `ipNum` VARCHAR(50) DEFAULT NULL,
    `cityArea` VARCHAR(50) DEFAULT NULL,
    `paytype` VARCHAR(20) DEFAULT NULL,
    `payuser` VARCHAR(50) DEFAULT NULL,
    `paybank` VARCHAR(100) DEFAULT NULL,
    `payaccount` VARCHAR(50) DEFAULT NULL,
    `MyQuestion1` VARCHAR(100) DEFAULT NULL,
    `MyAnswer1` VARCHAR(100) DEFAULT NULL,
    `MyOpenID` VARCHAR(100) DEFAULT NULL,
    `text` VARCHAR(500) DEFAULT NULL,
    `tag` VARCHAR(100) DEFAULT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `data_actu` LIKE `data_auto`;
