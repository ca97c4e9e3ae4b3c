export const vendor = "vendor-lib";
