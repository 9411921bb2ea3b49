-- DRGSTRPRO: the tables and columns that GarbeRex's imports write and read, with the rows they keep.
CREATE TABLE tb_supplier (supID nvarchar(5) NOT NULL PRIMARY KEY, supName nvarchar(50), supAddress nvarchar(50),
	supStreet nvarchar(50), supSubDistrict nvarchar(50), supProvince nvarchar(50), supZip nvarchar(10),
	supTel nvarchar(50), supFax nvarchar(50), supURL nvarchar(50), supEmail nvarchar(50), supTax nvarchar(20), supNotActive int);
CREATE TABLE tb_supplierContact (contactSupID nvarchar(5), contactDept nvarchar(50), contactName nvarchar(50),
	contactLastName nvarchar(50), contactNickName nvarchar(50), contactMobile nvarchar(20));
CREATE TABLE s_productGroup (idx nvarchar(3) NOT NULL PRIMARY KEY, groupName nvarchar(50));
CREATE TABLE tb_product (productID nvarchar(20) NOT NULL PRIMARY KEY, businessName nvarchar(255), businessNameEN nvarchar(255),
	unitNameA nvarchar(50), unitNameZ nvarchar(50), registerNO nvarchar(50), creatorDB nvarchar(5), holdLimit int,
	reorderPoint int, buyLimit int, expireWarning int, statusSet int, statusActive int, pharmacafe int,
	locationIDX nvarchar(2), commonNameIDX nvarchar(4), drugIDX nvarchar(3), groupIDX nvarchar(3), note nvarchar(255));
CREATE TABLE tb_posUnit (productID nvarchar(20), unitNameS nvarchar(50), saleBarcode nvarchar(20), unitNameX int,
	saleA float, saleB float, saleC float, saleD float, saleE float);
CREATE TABLE s_productUnit (unitName nvarchar(20));
CREATE TABLE tb_inventory (inventoryID int IDENTITY(1,1) NOT NULL, productID nvarchar(20), receiveID nvarchar(10),
	orderID nvarchar(20), dateExpire datetime, qtyReceive int, qtyNow int, unitPrice float, lotNumber nvarchar(50));
CREATE TABLE tb_receive (receiveID nvarchar(10), supID nvarchar(5), receiveDate datetime, paymentDate datetime,
	paymentTotal float, consignment int, refNo nvarchar(50), dueDate datetime);
CREATE TABLE tb_autonumber (NumberType nvarchar(10) NOT NULL PRIMARY KEY, LastNumber nvarchar(20));
INSERT INTO tb_autonumber (NumberType, LastNumber) VALUES ('Drug', '000000'), ('Supp', '00000'), ('Recp', '0000000000');
INSERT INTO s_productGroup (idx) VALUES ('000');
INSERT INTO tb_supplier (supID) VALUES ('00000');
